// Stand-in for the Steam client, which can't run here: only the members that the game calls.
// It answers as a running client would. Settings: STEAM_STANDIN_CLOUD (the folder that holds
// the cloud files; a folder under the system's temp folder by default), STEAM_STANDIN_LANGUAGE
// (the game's language; "english" by default), STEAM_STANDIN_USER (the user's id; 1 by default).
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks {
	public static class SteamAPI {
		/// <summary>
		/// Always true in this stub, whereas Steamworks' SteamAPI.Init returns false when the Steam
		/// client isn't running.
		/// </summary>
		public static bool Init () { return true; }
	}

	public static class SteamApps {
		public static string GetCurrentGameLanguage () {
			return Environment.GetEnvironmentVariable("STEAM_STANDIN_LANGUAGE") ?? "english";
		}
	}

	public struct UGCFileWriteStreamHandle_t {
		internal string path;
		internal MemoryStream data;
	}

	public static class SteamRemoteStorage {
		static string PathOf (string fileName) {
			string dir = Environment.GetEnvironmentVariable("STEAM_STANDIN_CLOUD")
				?? Path.Combine(Path.GetTempPath(), "steam-standin-cloud");
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, fileName);
		}

		public static bool FileExists (string fileName) {
			return File.Exists(PathOf(fileName));
		}

		public static int FileRead (string fileName, byte[] data, int dataToRead) {
			byte[] file = File.ReadAllBytes(PathOf(fileName));
			int count = Math.Min(file.Length, dataToRead);
			Array.Copy(file, data, count);
			return count;
		}

		public static UGCFileWriteStreamHandle_t FileWriteStreamOpen (string fileName) {
			return new UGCFileWriteStreamHandle_t { path = PathOf(fileName), data = new MemoryStream() };
		}

		public static bool FileWriteStreamWriteChunk (UGCFileWriteStreamHandle_t handle, byte[] data, int dataLength) {
			handle.data.Write(data, 0, dataLength);
			return true;
		}

		public static bool FileWriteStreamClose (UGCFileWriteStreamHandle_t handle) {
			File.WriteAllBytes(handle.path, handle.data.ToArray());
			return true;
		}
	}

	public static class SteamUserStats {
		static readonly Dictionary<string, int> _stats = new Dictionary<string, int>();
		static readonly HashSet<string> _achievements = new HashSet<string>();

		// What the last StoreStats sent to Steam.
		public static Dictionary<string, int> StoredStats = new Dictionary<string, int>();
		public static HashSet<string> StoredAchievements = new HashSet<string>();

		public static bool RequestCurrentStats () { return true; }

		/// <summary>
		/// Always true in this stub, giving 0 for an unknown name, whereas Steamworks returns false
		/// when the stat doesn't exist or stats haven't been received.
		/// </summary>
		public static bool GetStat (string name, out int data) {
			_stats.TryGetValue(name, out data);
			return true;
		}

		public static bool SetStat (string name, int data) {
			_stats[name] = data;
			return true;
		}

		public static bool GetAchievement (string name, out bool achieved) {
			achieved = _achievements.Contains(name);
			return true;
		}

		public static bool SetAchievement (string name) {
			_achievements.Add(name);
			return true;
		}

		public static bool StoreStats () {
			StoredStats = new Dictionary<string, int>(_stats);
			StoredAchievements = new HashSet<string>(_achievements);
			return true;
		}
	}

	public struct CSteamID {
		public ulong m_SteamID;
		public override string ToString () { return m_SteamID.ToString(); }
	}

	public static class SteamUser {
		public static CSteamID GetSteamID () {
			return new CSteamID { m_SteamID = ulong.Parse(Environment.GetEnvironmentVariable("STEAM_STANDIN_USER") ?? "1") };
		}
	}
}
