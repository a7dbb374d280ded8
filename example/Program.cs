// The start: does the engine's part on the stand-ins in stubs/, and no more. It "loads" the scene
// "valley", makes its objects with the game's components, runs frames, and prints what they made.
// Arguments are the game's command line (--nosteamcloud keeps preferences local).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

static class Program {
	/// <summary>
	/// HashSet.Add is true only the first time, so Where(started.Add) picks the objects that have
	/// not had Start yet.
	/// </summary>
	static readonly HashSet<GameObject> started = new HashSet<GameObject>();

	// Start once for each new object, then Update and a fixed step for each started one.
	static void Run (int frames) {
		for (int i = 0; i < frames; i++) {
			// A snapshot is taken because Start or Update may make objects, and a foreach over the
			// growing list would throw; new objects join on the next frame.
			GameObject[] objects = GameObject.scene.ToArray();
			foreach (GameObject obj in objects.Where(started.Add)) {
				obj.SendMessage("Start");
			}
			// Objects run in creation order, so Game's Update moves level time before later
			// objects read it; there is one fixed step per frame.
			foreach (GameObject obj in objects) {
				obj.SendMessage("Update");
				obj.SendMessage("FixedUpdate");
			}
		}
	}

	static string Colours (Mesh mesh) {
		return string.Join(" ", mesh.colors32.Distinct().Select(c => c.r + "," + c.g + "," + c.b + "," + c.a));
	}

	static void Main () {
		Application.loadedLevelName = "valley";
		// Run(1) brings level time to 0.02, and each 50 frames add 50 × 0.02 × speed, so it prints
		// 1.02, then 3.02, and 3.02 again while paused.
		Time.deltaTime = 0.02f;

		// Made first so its Awake sets The.Game before the other components wake.
		Game game = new GameObject("Game").AddComponent<Game>();
		// A 4 × 3 world with a cell for each case the grid colours.
		game.World = new World(4, 3);
		Cell[,] cells = game.World.Cells;
		cells[0, 0].deep = true;
		cells[1, 0].high = true;
		cells[2, 0].City = new City();
		cells[3, 0].deletables.Add(new Deletable { penalty = 120 });
		cells[3, 1].deletables.Add(new Deletable { penalty = 0 });
		cells[3, 1].deleteRestricted = true;
		cells[0, 2].buildRestricted = true;
		cells[1, 2].RailPair.CanDelete = true;
		game.Painter = new RailPainter();
		game.Painter.PathCells.Add(cells[0, 1]);
		game.Painter.PathCells.Add(cells[1, 1]);
		game.Painter.AvailableCells.Add(cells[2, 1]);
		game.Painter.AvailableCells.Add(cells[1, 2]);

		// The stub gives a fresh Material named after any Materials/landscapeMaterial.* under
		// Application.dataPath/Resources, or null if there is none.
		Material material = Resources.Load("Materials/landscapeMaterial", typeof(Material)) as Material;
		// Made before the grid, whose renderer takes ResourceRefs.instance.gridMaterial.
		new GameObject("ResourceRefs").AddComponent<ResourceRefs>().gridMaterial = material;
		GridRenderer grid = new GameObject("Grid").AddComponent<GridRenderer>();
		new GameObject("Landscape").AddComponent<Landscape>();

		GameObject sparks = new GameObject("Sparks");
		ParticleSystem sparksEmitter = sparks.AddComponent<ParticleSystem>();
		sparksEmitter.startLifetime = 2.0f;
		BurstParticles burst = sparks.AddComponent<BurstParticles>();
		burst.bursts = new List<float> { 0.1f, 0.3f };
		// One amount for two bursts, padded to 5, 5 at Start.
		burst.amounts = new List<int> { 5 };

		GameObject smoke = new GameObject("Smoke");
		ParticleSystem smokeEmitter = smoke.AddComponent<ParticleSystem>();
		smokeEmitter.startLifetime = 2.0f;
		smokeEmitter.emissionRate = 10.0f;
		BurstParticles steady = smoke.AddComponent<BurstParticles>();
		// No bursts makes a steady emitter, whose rate and lifetime the tests show scaled by
		// speed.
		steady.bursts = new List<float>();
		steady.amounts = new List<int>();

		GameObject water = new GameObject("Water");
		water.AddComponent<MeshRenderer>().material = new Material(material);
		water.AddComponent<ScrollTexture>().speed = new Vector2(0.01f, 0.0f);

		// Chunks the landscape makes during its Start are started on the next frame.
		Run(1);
		Mesh gridMesh = grid.GetComponent<MeshFilter>().mesh;
		grid.RebuildMesh(GridRenderer.MeshType.Build);
		Console.WriteLine("grid, build: {0} quads, colours {1}", gridMesh.vertices.Length / 4, Colours(gridMesh));
		grid.RebuildMesh(GridRenderer.MeshType.Erase);
		Console.WriteLine("grid, erase: {0} quads, colours {1}", gridMesh.vertices.Length / 4, Colours(gridMesh));

		// Speed 0 stands for pause; SpeedMultiplier stays 2 then, and only Paused stops the clock.
		foreach (float speed in new[] { 1.0f, 2.0f, 0.0f }) {
			game.Paused = speed == 0.0f;
			if (!game.Paused) {
				game.SpeedMultiplier = speed;
			}
			Run(50);
			Console.WriteLine("{0}: level time {1:0.00}, sparks {2}, smoke rate {3} lifetime {4}, water offset {5:0.00}",
				game.Paused ? "paused" : "speed " + speed, game.LevelTime, sparksEmitter.particleCount,
				smokeEmitter.emissionRate, smokeEmitter.startLifetime, water.GetComponent<Renderer>().material.mainTextureOffset.x);
		}

		GameObject[] chunks = GameObject.scene.Where(o => o.GetComponent<LandscapeChunk>() != null).ToArray();
		Console.WriteLine("landscape: {0} chunks", chunks.Length);
		foreach (GameObject chunk in chunks) {
			Console.WriteLine("  chunk: {0} vertices, texture {1}", chunk.GetComponent<MeshFilter>().mesh.vertices.Length,
				chunk.GetComponent<Renderer>().material.mainTexture.name);
		}

		Console.WriteLine("preferences read: runs {0}, volume {1}, player {2} (cloud save {3})", SteamPlayerPrefs.GetInt("runs"),
			SteamPlayerPrefs.GetFloat("volume", 1.0f), SteamPlayerPrefs.GetString("player", "none"), SteamPlayerPrefs.UseCloudSave);
		// Written back to the stub's cloud folder, so each run reads a count one higher.
		SteamPlayerPrefs.SetInt("runs", SteamPlayerPrefs.GetInt("runs") + 1);
		SteamPlayerPrefs.SetFloat("volume", 0.8f);
		SteamPlayerPrefs.SetString("player", "engineer");
		Console.WriteLine("default language: " + SteamPlayerPrefs.GetDefaultLocale());

		SteamStats.TrainDelivered();
		SteamStats.MoneyEarned(250);
		// The stats keep the highest value, 40, as the tests show for 50 and 20.
		SteamStats.Destroyed(40);
		SteamStats.Destroyed(30);
		SteamStats.SimultaneousTrains(3);
		SteamStats.RocketLaunched();
		// The stub shows only what the last StoreStats sent.
		Console.WriteLine("steam holds: {0}; achievements {1}; user {2}",
			string.Join(", ", Steamworks.SteamUserStats.StoredStats.Select(p => p.Key + " " + p.Value)),
			string.Join(", ", Steamworks.SteamUserStats.StoredAchievements), SteamStats.GetSteamUserId());
	}
}
