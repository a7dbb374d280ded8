/*
 * Points the Steam stub's cloud folder at a fresh temp folder holding a saved preferences file. It
 * then checks what the preferences read and write there, and what SteamStats leaves in the stored
 * stats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;
using Xunit;

// The preferences load once a process: the stand-in's cloud folder, with a file saved by an
// earlier run, is laid before the first call.
public class SteamTests {
	/// <summary>
	/// Field initialisers run before the static constructor, so cloudFile is set by the time the
	/// constructor writes.
	/// </summary>
	static readonly string cloud = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	/// <summary>
	/// The game's own private fileName, read through reflection so the test writes where the game
	/// reads.
	/// </summary>
	static readonly string cloudFile = Path.Combine(cloud, (string)typeof(SteamPlayerPrefs)
		.GetField("fileName", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));

	static SteamTests () {
		Environment.SetEnvironmentVariable("STEAM_STANDIN_CLOUD", cloud);
		Directory.CreateDirectory(cloud);
		// Each key is a type letter (s, i or f) before the preference name, and values are text.
		Write(new Dictionary<string, string> { { "splayer", "engineer" }, { "iruns", "4" }, { "fvolume", "0.5" } });
	}

	static void Write (Dictionary<string, string> data) {
		using (FileStream file = File.Create(cloudFile)) {
			new BinaryFormatter().Serialize(file, data);
		}
	}

	static Dictionary<string, string> Read () {
		using (FileStream file = File.OpenRead(cloudFile)) {
			return (Dictionary<string, string>)new BinaryFormatter().Deserialize(file);
		}
	}

	[Fact]
	public void PreferencesComeFromTheCloudFileAndGoBackWhole () {
		Assert.Equal("engineer", SteamPlayerPrefs.GetString("player"));
		Assert.Equal(4, SteamPlayerPrefs.GetInt("runs"));
		Assert.Equal(0.5f, SteamPlayerPrefs.GetFloat("volume"));
		Assert.False(SteamPlayerPrefs.HasKey("speed"));

		// Each Set writes the whole dictionary back at once, and 2.0f is written as "2".
		SteamPlayerPrefs.SetInt("runs", 5);
		SteamPlayerPrefs.SetFloat("speed", 2.0f);
		Assert.Equal(new Dictionary<string, string> {
			{ "splayer", "engineer" }, { "iruns", "5" }, { "fspeed", "2" }, { "fvolume", "0.5" }
		}, Read());
		// The int also reaches Unity's PlayerPrefs under the bare key; with true as the third
		// argument, GetString gives the default rather than the file's "engineer".
		Assert.Equal(5, PlayerPrefs.GetInt("runs", 0));
		Assert.Equal("local", SteamPlayerPrefs.GetString("player", "local", true));
	}

	[Fact]
	public void DefaultLocaleFollowsSteamLanguage () {
		Environment.SetEnvironmentVariable("STEAM_STANDIN_LANGUAGE", "german");
		Assert.Equal(Locale.Locales.German, SteamPlayerPrefs.GetDefaultLocale());
		Environment.SetEnvironmentVariable("STEAM_STANDIN_LANGUAGE", "klingon");
		Assert.Equal(Locale.Locales.English, SteamPlayerPrefs.GetDefaultLocale());
		// Cleared so later reads get the stub's "english".
		Environment.SetEnvironmentVariable("STEAM_STANDIN_LANGUAGE", null);
	}

	[Fact]
	public void StatsGoToSteamUnlessCheatedOrZen () {
		Game game = GameTests.NewGame();
		Assert.False(SteamStats.GotCloseCrossing);
		SteamStats.TreeDestroyed();
		SteamStats.TreeDestroyed();
		SteamStats.Destroyed(50);
		SteamStats.Destroyed(20);
		SteamStats.StampsCollected(7);
		// Not stored yet; CloseCrossing's store carries it along.
		Assert.False(SteamUserStats.StoredStats.ContainsKey("stampsCollected"));
		SteamStats.CloseCrossing();
		Assert.True(SteamStats.GotCloseCrossing);

		game.Cheated = true;
		SteamStats.TreeDestroyed();
		SteamStats.RocketLaunched();
		game.Cheated = false;
		The.ZenMode = true;
		SteamStats.TreeDestroyed();
		SteamStats.RocketLaunched();
		The.ZenMode = false;

		// Trees counted while Cheated or in ZenMode are dropped (2, not 4), and Destroyed keeps
		// the highest (50). Only closeCrossing is stored, and the user id is the stub's default 1.
		Assert.Equal(2, SteamUserStats.StoredStats["treesDestroyed"]);
		Assert.Equal(50, SteamUserStats.StoredStats["mostExpensiveObjectDestroyed"]);
		Assert.Equal(7, SteamUserStats.StoredStats["stampsCollected"]);
		Assert.Equal(new HashSet<string> { "closeCrossing" }, SteamUserStats.StoredAchievements);
		Assert.Equal("1", SteamStats.GetSteamUserId());
	}
}
