/*
 * Builds one flat mesh of colored quads over the world grid for either build or erase mode, placed
 * 0.05 below the origin. RebuildMesh walks every cell, skips deep, high and out-of-build-area
 * cells, and passes each qualifying cell to AddCell. AddCell appends one quad to reused vertex,
 * UV, color and triangle lists and advances a shared vertex index. In build mode the painter's
 * available cells and path cells are then appended, so those cells get extra quads over their base
 * quad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("")]
public class GridRenderer : MonoBehaviour {
	public enum MeshType {
		Build,
		Erase
	}

	Mesh _mesh;
	Material _material;

	// Mesh props.
	int _vertexIndex;
	List<Vector3> _vertices = new List<Vector3>();
	List<Vector2> _uvs = new List<Vector2>();
	List<Color32> _colors = new List<Color32>();
	List<int> _triangles = new List<int>();

	private void Start () {
		_material = ResourceRefs.instance.gridMaterial;

		MeshRenderer mshrndr = gameObject.AddComponent<MeshRenderer>();
		mshrndr.material = _material;
		mshrndr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		mshrndr.receiveShadows = true;
		_mesh = gameObject.AddComponent<MeshFilter>().mesh;

		gameObject.transform.position = new Vector3(0.0f, -0.05f, 0.0f);
	}

	public void RebuildMesh(MeshType meshType) {
		Cell[,] cells = The.Game.World.Cells;
		int w = cells.GetLength(0), h = cells.GetLength(1);

		// The index and the lists are reset together so triangle indices match the rebuilt vertex
		// list.
		_vertexIndex = 0;

		_vertices.Clear();
		_colors.Clear();
		_triangles.Clear();
		_uvs.Clear();

		for (int z = 0; z < h; z++) {
			for (int x = 0; x < w; x++) {
				var cell = cells[x, z];
				if (cell.deep || cell.high || cell.OutOfBuildArea) {
					continue;
				}
				
				if (meshType == MeshType.Erase) {
					if (cell.deletables.Count > 0 || cell.RailPair.CanDelete) {
						if (!cell.deleteRestricted) {
							AddCell(cell, false, true, false);
						}
					}
				} else {
					if (!cell.buildRestricted) {
						AddCell(cell, false, false, false);
					}
				}
			}
		}
		
		if (meshType == MeshType.Build) {
			UniqueList<Cell> available = The.Game.Painter.AvailableCells;
			for (int i = 0; i < available.Count; i++) {
				AddCell(available[i], true, false, false);
			}

			IList<Cell> path = The.Game.Painter.PathCells;
			for (int i = 0; i < path.Count; i++) {
				AddCell(path[i], false, false, true);
			}
		}
	
		// _mesh is created in Start, so this must run after Start; Clear drops old triangles
		// before arrays of a different length are assigned.
		_mesh.Clear();
		_mesh.vertices = _vertices.ToArray();
		_mesh.uv = _uvs.ToArray();
		_mesh.colors32 = _colors.ToArray();
		_mesh.triangles = _triangles.ToArray();
	}

	void AddCell(Cell c, bool asAvailable, bool asEraseable, bool asPath) {
		Color32 col;
		// Mode flags are checked in order, each giving a fixed tint at alpha 128; only plain build
		// quads fall through to the per-cell color.
		if (asAvailable) {
			col = new Color32 (80, 255, 100, 128);
		}
		else if (asEraseable) {
			col = new Color32 (255, 100, 80, 128);
		}
		else if (asPath) {
			col = new Color32 (255, 255, 255, 128);
		}
		else {
			// Penalties of deletable objects are summed and the negated total picks a price color,
			// e.g. penalties 30 and 20 give GetColorForPrice(-50) at alpha 128; a zero total uses
			// the faint default.
			if (c.deletables.Count > 0) {
				int pen = 0;
				for (int i = 0; i < c.deletables.Count; i++) {
					pen += c.deletables[i].penalty;
				}

				if (pen > 0) {
					col = RailPainterUI.GetColorForPrice(-pen);
					col.a = 128;
				} else {
					col = new Color32(40, 40, 40, 42);
				}
			} else if (c.City != null) {
				col = new Color32(255, 40, 40, 128);
			} else {
				col = new Color32 (40, 40, 40, 42);
			}
		}


		// Quad corners span the x/z footprint of the cell bounds at their minimum y.
		Vector3 vx = new Vector3(c.Bounds.size.x, 0.0f, 0.0f);
		Vector3 vz = new Vector3(0.0f, 0.0f, c.Bounds.size.z);
		
		_vertices.Add(c.Bounds.min);
		_vertices.Add(c.Bounds.min + vx);
		_vertices.Add(c.Bounds.min + vz);
		_vertices.Add(c.Bounds.min + vx + vz);
		
		_uvs.Add(new Vector2(0.0f, 0.0f));
		_uvs.Add(new Vector2(1.0f, 0.0f));
		_uvs.Add(new Vector2(0.0f, 1.0f));
		_uvs.Add(new Vector2(1.0f, 1.0f));

		_colors.Add(col);
		_colors.Add(col);
		_colors.Add(col);
		_colors.Add(col);
		
		// Triangles 0-2-1 and 1-2-3 run clockwise seen from above, which Unity draws as the front
		// face; the offset means the third quad uses indices 8 to 11.
		_triangles.Add(_vertexIndex + 0);
		_triangles.Add(_vertexIndex + 2);
		_triangles.Add(_vertexIndex + 1);
		_triangles.Add(_vertexIndex + 1);
		_triangles.Add(_vertexIndex + 2);
		_triangles.Add(_vertexIndex + 3);
		
		_vertexIndex += 4;
	}
}
