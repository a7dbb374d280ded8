/*
 * Builds the level terrain at Start from the binary resource Landscapes/<asset>/geom and creates
 * one child LandscapeChunk object per chunk. The file holds a texture grid size, a single triangle
 * index list used by every chunk, and then, for each chunk, its tile indices and (w+1)² vertices.
 * Each vertex carries a position, a UV and a normal. Awake records the instance as Current, and
 * the static helpers load typed assets from Resources.
 */
using UnityEngine;
using System.IO;

[AddComponentMenu("RV3D/Visual/Landscape")]
public class Landscape : MonoBehaviour {
	
	[HideInInspector]
	public string terrainCopyAsset = string.Empty;
	
	[HideInInspector] 
	public string assetName;

	private static Landscape _current;
	public static Landscape Current { get { return _current; } }
	
	// Use this for initialization
	private void Awake () {
		_current = this;
		// Generate uses this scene-based name only when terrainCopyAsset is empty, so setting that
		// field makes the scene load another asset folder.
		assetName = "landscape_" + SceneUtils.SceneName;
	}
	
	private void Start () {
		Generate();
	}
	
	public static Stream Binary (string path) {
		TextAsset text = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		// Expects a TextAsset at path; its bytes are wrapped in a memory stream that the caller
		// disposes.
		MemoryStream mem = new MemoryStream(text.bytes);
		return mem;
	}
	
	public static Texture Tex (string path) {
		return Resources.Load(path, typeof(Texture)) as Texture;
	}
	
	public static Material Mat (string path) {
		return Resources.Load(path, typeof(Material)) as Material;
	}
	
	private void Generate () {
		if (terrainCopyAsset == string.Empty) {
			terrainCopyAsset = assetName;
		}
		
		string path = "Landscapes/" + terrainCopyAsset;
		using (Stream stream = Binary(path + "/geom")) {
			using (BinaryReader reader = new BinaryReader(stream)) {
				int wchunks = reader.ReadInt32();
				int hchunks = reader.ReadInt32();
				
				// Each tile gets its own copy of the shared landscape material, carrying texture
				// t<cy>_<cx>, so assigning a texture to one tile leaves the others alone.
				Material[,] mats = new Material[wchunks, hchunks];
				
				for (int cy = 0; cy < wchunks; cy++) {
					for (int cx = 0; cx < hchunks; cx++) {
						Material mat = new Material(Mat("Materials/landscapeMaterial"));
						mat.mainTexture = Tex(path + "/t" + cy + "_" + cx);
						mats[cy, cx] = mat;
					}
				}
				
				// The triangle list is read once and given to every chunk, which relies on each
				// chunk having the same (w+1)×(w+1) vertex layout.
				int trisCount = reader.ReadInt32();
				int[] tris = new int[trisCount];
				for (int i = 0; i < trisCount; i++) {
					tris[i] = reader.ReadInt32();
				}
				
				int X = reader.ReadInt32(), Y = reader.ReadInt32(), w = reader.ReadInt32();
				
				for (int y = 0; y < Y; y ++) {
					for (int x = 0; x < X; x ++) {
						// lx and ly select this chunk's material from the tile grid.
						int lx = reader.ReadInt32(), ly = reader.ReadInt32();
						
						// w is quads per chunk side, e.g. w = 16 gives 289 vertices, each read as
						// eight floats in the order position, UV, normal.
						int arraySize = (w + 1) * (w + 1);
						Vector3[] verts = new Vector3[arraySize];
						Vector2[] uvs = new Vector2[arraySize];
						Vector3[] norms = new Vector3[arraySize];
						int index = 0;
						for (int cy = 0; cy < w + 1; cy ++) {
							for (int cx = 0; cx < w + 1; cx ++) {
								float vx = reader.ReadSingle();
								float vy = reader.ReadSingle();
								float vz = reader.ReadSingle();
							
								float uvx = reader.ReadSingle();
								float uvy = reader.ReadSingle();
							
								float nx = reader.ReadSingle();
								float ny = reader.ReadSingle();
								float nz = reader.ReadSingle();
								
								verts[index] = new Vector3(vx, vy, vz);
								uvs[index] = new Vector2(uvx, uvy);
								norms[index] = new Vector3(nx, ny, nz);
								index ++;
							}
						}
						
						// The chunk only stores the arrays here; LandscapeChunk builds its mesh in
						// its own Start.
						GameObject obj = new GameObject("LandscapeChunk");
						
						LandscapeChunk chunk = obj.AddComponent<LandscapeChunk>();
						chunk.vertices = verts;
						chunk.triangles = tris;
						chunk.normals = norms;
						chunk.uv = uvs;
						chunk.material = mats[lx, ly];
						obj.transform.parent = transform;
					}
				}
			}
		}
		
	}
	
	private void Export () {
	}
	
	private static void ExportTexture(string name, string tex) {
		Texture2D texture=Resources.Load(tex, typeof(Texture)) as Texture2D;
		SaveTexture(name, texture);
	}
	
	private static void SaveTexture(string name, Texture2D tex) {
		byte[] bytes = tex.EncodeToPNG();			
		
		// FileMode.Create replaces any existing file of that name, in a folder located relative to
		// the project's data path.
		FileStream stream = File.Open(Application.dataPath + "/../../utils/terrain-pack/" + name, System.IO.FileMode.Create);
		BinaryWriter writer = new BinaryWriter(stream);
		
		writer.Write(bytes);
		stream.Close();
	}
}
