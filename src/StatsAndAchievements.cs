/*
 * SteamPlayerPrefs mirrors Unity PlayerPrefs. Every setter writes to PlayerPrefs. When Steam
 * initialized and --nosteamcloud is absent, setters also update typed in-memory dictionaries and
 * rewrite them all to one Steam Remote Storage file, and getters read those dictionaries.
 * Otherwise getters read PlayerPrefs. The accessors first call Load, which initializes Steam
 * lazily and reads the cloud file. SteamStats passes game events to Steam stats and achievements.
 * Its SetAchievement, AddStat, SetStat and Save do nothing in zen mode or without Steam, and the
 * first three also do nothing once the game is marked cheated.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;
using System.Globalization;

public static class SteamPlayerPrefs {

	private const string fileName = "./train-valley-storage.txt";
	private const int maxFileSize = 8388608;
	
	public static void TryToReinitializeIfNeeded() {
		// The cleared flag makes the next Load retry setup, but only while Steam is still
		// unavailable, because Load also requires _steamAvailable to be false.
		_initialized = false;
	}

	/// <summary>
	/// Caches for cloud mode, keyed by preference name; each type is kept separately, so one name
	/// can appear in several dictionaries.
	/// </summary>
	static Dictionary<string, float> _floatValues = new Dictionary<string, float>();
	static Dictionary<string, int> _intValues = new Dictionary<string, int>();
	static Dictionary<string, string> _stringValues = new Dictionary<string, string>();
	static bool _initialized = false;
	static bool _steamAvailable = false;
	static bool _useCloudSave = true;

	public static bool UseCloudSave {
		get {
			return _useCloudSave;
		}
	}

	// Wrappers for preferences.
	public static bool HasKey (string name) {
		Load();
		
		if (_steamAvailable && _useCloudSave) {
			return (_floatValues.ContainsKey(name) || _intValues.ContainsKey(name) || _stringValues.ContainsKey(name));
		} else {
			return PlayerPrefs.HasKey(name);
		}		
	}
	
	public static void SetFloat (string name, float value) {
		Load();
		
		if (_steamAvailable && _useCloudSave) {
			_floatValues[name] = value;
            // Every set rewrites the whole cloud file with all stored values.
            Save();
		}
		
		// PlayerPrefs is written in both modes, so the getters' fallback path has the value
		// whenever Steam or cloud saving is off.
		PlayerPrefs.SetFloat(name, value);
	}
	public static float GetFloat (string name) { return GetFloat(name, 0.0f); }
	public static float GetFloat (string name, float deflt) {
		Load();
		
		if (_steamAvailable && _useCloudSave) {
			if (_floatValues.ContainsKey(name)) {
				return _floatValues[name];
			} else {
				return deflt;
			}
		} else {
			return PlayerPrefs.GetFloat(name, deflt);
		}
	}
		
	public static void SetInt (string name, int value) {
		Load();
		
		if (_steamAvailable && _useCloudSave) {
            _intValues[name] = value;
            Save();
		}
		
		PlayerPrefs.SetInt(name, value);
	}
	public static int GetInt (string name) { return GetInt(name, 0); }
	public static int GetInt (string name, int deflt) {
		Load();
		
		if (_steamAvailable && _useCloudSave) {
			if (_intValues.ContainsKey(name)) {
				return _intValues[name];
			} else {
				return deflt;
			}
		} else {
			return PlayerPrefs.GetInt(name, deflt);
		}
	}
	
	public static void SetString (string name, string value) {
		Load();
		
		if (_steamAvailable && _useCloudSave) {
            _stringValues[name] = value;
            Save();
		}
		
		PlayerPrefs.SetString(name, value);
	}
	public static string GetString (string name) { return GetString(name, string.Empty, false); }
	/// <summary>
	/// forceLocal reads PlayerPrefs even in cloud mode; in cloud mode a missing key returns deflt
	/// rather than the PlayerPrefs value.
	/// </summary>
	public static string GetString (string name, string deflt, bool forceLocal = false) {
		Load();
		
		if (_steamAvailable && _useCloudSave && !forceLocal) {
			if (_stringValues.ContainsKey(name)) {
				return _stringValues[name];
			} else {
				return deflt;
			}
		} else {
			return PlayerPrefs.GetString(name, deflt);
		}
	}
	
	public static Locale.Locales GetDefaultLocale() {
		Load();
		
		if (_steamAvailable && _useCloudSave) {
			// The Steam client language is matched against each locale's STEAM_ID entry; with no
			// match, or outside cloud mode, the result is English.
			string steamCode = SteamApps.GetCurrentGameLanguage();
			
			foreach (KeyValuePair<Locale.Locales, Dictionary<string, string>> pair in Locale.translation) {
				if (pair.Value["STEAM_ID"] == steamCode) {
					return pair.Key;
				}
			}
		}
		
		return Locale.Locales.English;
	}

	private static void Load () {
		// Setup runs once until TryToReinitializeIfNeeded clears the flag, and once Steam is up
		// later calls return at once.
		if (!_steamAvailable && !_initialized) {
			_initialized = true;
			
			string[] commandLine = System.Environment.GetCommandLineArgs();
			if (commandLine != null && It.Contains<string>(commandLine, "--nosteamcloud")) {
				_useCloudSave = false;
			}

			try {
				// An exception from Init leaves _steamAvailable false, so the PlayerPrefs path
				// stays in use.
				_steamAvailable = SteamAPI.Init();
			} catch {}

			if (_steamAvailable) {
				SteamStats.Init();

				if (_useCloudSave && SteamRemoteStorage.FileExists(fileName)) {
					// At most maxFileSize bytes are read, and only the bytes actually read are
					// deserialized.
					byte[] fileData = new byte[maxFileSize];
					int bytesRead =	SteamRemoteStorage.FileRead(fileName, fileData, fileData.Length);

					var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

					Dictionary<string, string> data = binaryFormatter.Deserialize(
						new System.IO.MemoryStream(fileData, 0, bytesRead, false)
					) as Dictionary<string, string>;

					// Parse it.
					foreach (KeyValuePair<string, string> pair in data) {
						// Each stored key is a one-letter type tag plus the name, e.g. "iscore"
						// loads into _intValues as "score"; unknown tags are ignored.
						string key = pair.Key.Substring(1);
						switch (pair.Key[0]) {
						case 's':
							_stringValues[key] = pair.Value;
							break;
						case 'i':
							// The invariant parse is tried first, and parsing with the current
							// culture is the fallback.
							_intValues[key] = int.TryParse(pair.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : int.Parse(pair.Value);
							break;
						// Example: a stored "1,5" becomes "1.5", which parses as 1.5 under the
						// invariant culture.
						case 'f':
							// Saves before the invariant form have the writer's decimal separator.
							_floatValues[key] = float.TryParse(pair.Value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.Parse(pair.Value);
							break;
						}
					}
				}
			}
		}
	}

	private static void Save () {
		if (_steamAvailable && _useCloudSave) {
			Dictionary<string, string> data = new Dictionary<string, string>();

			// Build a store dictionary, with prefixes to identify the correct type.
			foreach (KeyValuePair<string, string> pair in _stringValues) {
				// These tag letters must match the ones Load switches on.
				data["s" + pair.Key] = pair.Value;
			}
			foreach (KeyValuePair<string, int> pair in _intValues) {
				// Invariant formatting lets Load's invariant parse read the value back whatever
				// the machine's locale.
				data["i" + pair.Key] = pair.Value.ToString(CultureInfo.InvariantCulture);
			}
			foreach (KeyValuePair<string, float> pair in _floatValues) {
				data["f" + pair.Key] = pair.Value.ToString(CultureInfo.InvariantCulture);
			}

			var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			var memoryStream = new System.IO.MemoryStream();
			
			// Serialize and write.
			binaryFormatter.Serialize(memoryStream, data);
			byte[] saveData = memoryStream.ToArray();
			memoryStream.Close();
			
			// The full serialized dictionary is written to the cloud file in a single chunk.
			UGCFileWriteStreamHandle_t handle = SteamRemoteStorage.FileWriteStreamOpen(fileName);
			SteamRemoteStorage.FileWriteStreamWriteChunk(handle, saveData, saveData.Length);
			SteamRemoteStorage.FileWriteStreamClose(handle);
		}
	}

	public static bool IsSteamAvailable {
		get {
			// Reading this starts Steam initialization if it hasn't run yet.
			Load();
			return _steamAvailable;
		}
	}
}

public static class SteamStats {
	/// <summary>
	/// Best value seen for the most-expensive-destroyed stat; 0 means Steam's value hasn't been
	/// read yet, so it is read again while the cache stays 0.
	/// </summary>
	static int _destroyedCache = 0;
	/// <summary>
	/// Null until the achievement's state is first read or set in this session.
	/// </summary>
	static bool? _closeCrossingCache = null;
	
	public static void Init() {
		SteamUserStats.RequestCurrentStats();
	}
	
	public static void MoneyEarned(int amount) {
		AddStat("moneyEarned", amount);
	}
	
	public static void TreeDestroyed() {
		AddStat("treesDestroyed", 1);
	}
	
	public static void AnimalDestroyed() {
		AddStat("animalsDestroyed", 1);
	}
	
	public static void Destroyed(int value) {
		if (_destroyedCache == 0 && SteamPlayerPrefs.IsSteamAvailable) {
			// Example: with 500 stored, destroying something worth 300 changes nothing, while
			// something worth 800 sets the stat to 800 and the cache follows.
			SteamUserStats.GetStat("mostExpensiveObjectDestroyed", out _destroyedCache);
		}
		if (value > _destroyedCache) {
			SetStat("mostExpensiveObjectDestroyed", value);
			_destroyedCache = value;
		}
	}

	public static void SimultaneousTrains(int value) {
		// Passing false skips StoreStats, so the value reaches Steam only when a later call saves.
		SetStat("simultaneousTrains", value, false);
	}

	public static void LevelFailed() {
		AddStat("levelsFailed", 1);
	}
	
	public static void RocketLaunched() {
		SetAchievement("rocketLaunched");
	}
	
	public static void QuestFailed() {
		AddStat("questsFailed", 1);
	}
	
	public static void SeasonPassed(int index) {
		// The index becomes part of the name, e.g. 2 gives seasonPassed2.
		SetAchievement("seasonPassed" + index, false);
	}
	
	public static void StampsCollected(int count) {
		SetStat("stampsCollected", count, false);
	}
	
	public static void RailTilesBuilt(int count) {
		AddStat("railTilesBuilt", count);
	}
	
	public static void TrainDelivered() {
		AddStat("trainsDelivered", 1);
	}
	
	public static void TrainCrashed() {
		AddStat("trainsCrashed", 1);
	}
	
	public static void TrainCrashedItself() {
		SetAchievement("crashItself");
	}

	public static void WrongCity() {
		AddStat("wrongCity", 1);
	}
	
	public static void CloseCrossing() {
		SetAchievement("closeCrossing");
		// The cache is set even when SetAchievement skipped the write, so GotCloseCrossing reports
		// true for the rest of the session.
		_closeCrossingCache = true;
	}
	
	public static bool GotCloseCrossing {
		get {
			if (!_closeCrossingCache.HasValue) {
				bool result = false;

				if (SteamPlayerPrefs.IsSteamAvailable) {
					// Without Steam the result stays false and is cached, so Steam isn't queried
					// again later.
					SteamUserStats.GetAchievement("closeCrossing", out result);
				}

				_closeCrossingCache = result;
			}

			return _closeCrossingCache.Value;
		}
	}
	
	public static void MaxRailsOnWonLevel(int value) {
		SetStat("maxRailsOnWonLevel", value, false);
	}
	
	public static void FirstTrainWentLast() {
		SetAchievement("firstTrainWentLast", false);
	}
	
	public static void Destroy100kAndWin() {
		SetAchievement("destroy100kAndWin_v2", false);
	}

	public static void NoPause() {
		SetAchievement("noPause", false);
	}

	public static void Speed2xPart(float part) {
		// The fraction is stored as a truncated whole percentage, e.g. 0.456 becomes 45.
		SetStat("speed2xPart", (int)(part * 100.0f), false);
	}

	public static void Speed4xPart(float part) {
		SetStat("speed4xPart", (int)(part * 100.0f), false);
	}

	static void SetAchievement(string name) {
		SetAchievement(name, true);
	}

	public static void Paused () {
		AddStat("paused", 1);
	}

	public static void TankDestroyed () {
		AddStat("tanksDestroyed", 1);
	}

	public static void Achtung () {
		SetAchievement("achtung", true);
	}

	public static void Destroy300kAndWin () {
		SetAchievement("destroy300kAndWin", false);
	}

	public static void Supercrash () {
		SetAchievement("supercrash", false);
	}

	public static void Crash10TrainsAndWin () {
		SetAchievement("crash10TrainsAndWin", false);
	}

	public static void Visit8Depots () {
		SetAchievement("visit8Depots");
	}
	
	public static void SetAchievement(string name, bool save) {
		if (IsCheated) {
			return;
		}
		
		if (SteamPlayerPrefs.IsSteamAvailable && !The.ZenMode) {
			Debug.Log(string.Format("SetAchievement({0})", name));
			SteamUserStats.SetAchievement(name);		
			
			if (save) {
				// Save uploads the pending stats and achievements with StoreStats.
				Save();
			}	
		}
	}
	
	public static void ProcessHighScore(bool result) {
		if (!result) {
			Debug.Log("Highscore failed to set");
		} else {
			Debug.Log("Highscore set");
		}
	}
	
	public static void SetHighScore(string name, int value) {
		if (IsCheated) {
			return;
		}		
	}
	
	static void AddStat(string name, int delta) {
		if (IsCheated) {
			return;
		}
		
		AddStat(name, delta, true);
	}	
	
	static void AddStat(string name, int delta, bool save) {
		if (IsCheated) {
			return;
		}
		
		if (SteamPlayerPrefs.IsSteamAvailable && !The.ZenMode) {
			Debug.Log(string.Format("AddStat({0}) = {1}", name, delta));
			int s = 0;
			// The sum is built from Steam's current value; if reading it fails, nothing is
			// written.
			if (SteamUserStats.GetStat(name, out s)) {
				s += delta;
				SetStat(name, s, save);
			}
			
		}
	}

	static void SetStat(string name, int value) {
		if (IsCheated) {
			return;
		}
		
		SetStat(name, value, true);
	}	
	
	static void SetStat(string name, int value, bool save) {
		if (IsCheated) {
			return;
		}
		
		if (SteamPlayerPrefs.IsSteamAvailable && !The.ZenMode) {
			Debug.Log(string.Format("SetStat({0}) = {1}", name, value));
			SteamUserStats.SetStat(name, value);		

			if (save) {
				Save();
			}
		}
	}
	
	public static void Save() {
		if (SteamPlayerPrefs.IsSteamAvailable && !The.ZenMode) {
			Debug.Log ("Stats saved");
			SteamUserStats.StoreStats();		
		}
	}

	public static string GetSteamUserId() {
		if (SteamPlayerPrefs.IsSteamAvailable) {
			// Returns null when Steam is unavailable.
			return SteamUser.GetSteamID().ToString();
		}
		return null;
	}
	
	static bool IsCheated {
		get {
			// A null game counts as not cheated.
			return The.Game != null && The.Game.Cheated;
		}
	}
}
