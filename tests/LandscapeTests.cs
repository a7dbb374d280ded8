/*
 * Writes a Resources tree on disk, points Application.dataPath at it and checks the chunks a
 * Landscape makes from it. The chunks appear during the landscape's Start as children of its
 * transform and are then started by hand.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LandscapeTests {
	// Resources with a material and a packed landscape of 2 x 1 chunks of one quad, chunk x at x * 10.
	static string WriteResources (string asset) {
		string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		string dir = Path.Combine(root, "Resources", "Landscapes", asset);
		Directory.CreateDirectory(dir);
		Directory.CreateDirectory(Path.Combine(root, "Resources", "Materials"));
		// Left empty, since the stub reads file content only for a TextAsset.
		File.WriteAllText(Path.Combine(root, "Resources", "Materials", "landscapeMaterial.mat"), "");
		File.WriteAllText(Path.Combine(dir, "t1_0.png"), "");
		using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(dir, "geom.bytes")))) {
			// Twelve header ints, then per chunk two ints, x and 0, and four vertices of eight
			// floats each.
			foreach (int i in new[] { 2, 1, 6, 0, 2, 1, 1, 2, 3, 2, 1, 1 }) {
				writer.Write(i);
			}
			for (int x = 0; x < 2; x++) {
				writer.Write(x);
				writer.Write(0);
				for (int v = 0; v < 4; v++) {
					// Position (x·10 + v%2, x, v/2), uv (v%2, v/2), normal (0,1,0); v/2 is integer
					// division, so chunk 1's vertex 3 is (11,1,1) with uv (1,1).
					foreach (float f in new float[] { x * 10 + v % 2, x, v / 2, v % 2, v / 2, 0, 1, 0 }) {
						writer.Write(f);
					}
				}
			}
		}
		return root;
	}

	static GameObject[] StartLandscape (Landscape landscape) {
		landscape.gameObject.SendMessage("Start");
		GameObject[] chunks = GameObject.scene.Where(o => o.transform.parent == landscape.transform).ToArray();
		foreach (GameObject chunk in chunks) {
			chunk.SendMessage("Start");
		}
		return chunks;
	}

	[Fact]
	public void SceneLandscapeMakesAChunkPerPackedChunk () {
		Application.dataPath = WriteResources("landscape_hills");
		Application.loadedLevelName = "hills";
		Landscape landscape = new GameObject("Landscape").AddComponent<Landscape>();
		// AddComponent alone has run Awake, which set Landscape.Current.
		Assert.Same(landscape, Landscape.Current);
		GameObject[] chunks = StartLandscape(landscape);

		Assert.Equal(new[] { "LandscapeChunk", "LandscapeChunk" }, chunks.Select(c => c.name));
		Mesh mesh = chunks[1].GetComponent<MeshFilter>().mesh;
		Assert.Equal(new Vector3(11, 1, 1), mesh.vertices[3]);
		Assert.Equal(new Vector2(1, 1), mesh.uv[3]);
		Assert.Equal(new Vector3(0, 1, 0), mesh.normals[3]);
		Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, mesh.triangles);
		Assert.Equal(new Vector3(0, 0, 0), chunks[0].GetComponent<MeshFilter>().mesh.vertices[0]);
		MeshRenderer renderer = chunks[1].GetComponent<MeshRenderer>();
		Assert.Equal("landscapeMaterial", renderer.material.name);
		Assert.Equal("t1_0", renderer.material.mainTexture.name);
		// Only chunk 1 has a texture file, t1_0, and each chunk has its own Material, so chunk 0's
		// material has no texture.
		Assert.Null(chunks[0].GetComponent<MeshRenderer>().material.mainTexture);
		Assert.NotSame(renderer.material, chunks[0].GetComponent<MeshRenderer>().material);
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, renderer.shadowCastingMode);
	}

	[Fact]
	public void TerrainCopyAssetLoadsAnotherLandscape () {
		Application.dataPath = WriteResources("landscape_copy");
		Application.loadedLevelName = "missing";
		// No files exist for scene "missing"; terrainCopyAsset, set after Awake and before Start,
		// points the landscape at landscape_copy.
		Assert.Null(Resources.Load("Landscapes/landscape_missing/geom", typeof(TextAsset)));
		Landscape landscape = new GameObject("Landscape").AddComponent<Landscape>();
		landscape.terrainCopyAsset = "landscape_copy";
		Assert.Equal(2, StartLandscape(landscape).Length);
	}
}
