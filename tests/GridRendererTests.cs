/*
 * Starts a GridRenderer on a small world and reads back its mesh as quads of four vertices, each
 * quad's first vertex at the min corner of its cell's Bounds.
 */
using UnityEngine;
using Xunit;

public class GridRendererTests {
	static readonly Color32 Grey = new Color32(40, 40, 40, 42);
	static readonly Color32 Red = new Color32(255, 100, 80, 128);

	// A 3 x 2 world: deep, city, penalty / build-restricted, plain, free deletable; grid started.
	static GridRenderer NewGrid (out Cell[,] cells) {
		Game game = GameTests.NewGame();
		game.World = new World(3, 2);
		game.Painter = new RailPainter();
		cells = game.World.Cells;
		cells[0, 0].deep = true;
		cells[1, 0].City = new City();
		cells[2, 0].deletables.Add(new Deletable { penalty = 100 });
		cells[0, 1].buildRestricted = true;
		cells[2, 1].deletables.Add(new Deletable { penalty = 0 });
		new GameObject("Refs").AddComponent<ResourceRefs>().gridMaterial = new Material();
		GridRenderer grid = new GameObject("Grid").AddComponent<GridRenderer>();
		grid.gameObject.SendMessage("Start");
		return grid;
	}

	/// <summary>
	/// One colour per quad, taken from every fourth vertex.
	/// </summary>
	static Color32[] QuadColours (Mesh mesh) {
		Color32[] colours = new Color32[mesh.vertices.Length / 4];
		for (int i = 0; i < colours.Length; i++) {
			colours[i] = mesh.colors32[i * 4];
		}
		return colours;
	}

	[Fact]
	public void BuildModeCoversBuildableCellsThenAvailableAndPath () {
		Cell[,] cells;
		GridRenderer grid = NewGrid(out cells);
		MeshRenderer renderer = grid.GetComponent<MeshRenderer>();
		Assert.Same(ResourceRefs.instance.gridMaterial, renderer.material);
		Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, renderer.shadowCastingMode);
		Assert.Equal(-0.05f, grid.transform.position.y);

		The.Game.Painter.AvailableCells.Add(cells[1, 1]);
		// UniqueList drops the second Add, so there is one green quad.
		The.Game.Painter.AvailableCells.Add(cells[1, 1]);
		The.Game.Painter.PathCells.Add(cells[0, 1]);
		grid.RebuildMesh(GridRenderer.MeshType.Build);

		Mesh mesh = grid.GetComponent<MeshFilter>().mesh;
		Color32 price = RailPainterUI.GetColorForPrice(-100);
		price.a = 128;
		// The deep cell gets no quad. The city cell (1,0) comes first in red, then the penalty-100
		// cell in the price colour for −100 at alpha 128, then two greys, the available cell in
		// green and the path cell in white.
		Assert.Equal(new[] {
			new Color32(255, 40, 40, 128), price, Grey, Grey, new Color32(80, 255, 100, 128), new Color32(255, 255, 255, 128)
		}, QuadColours(mesh));
		Assert.Equal(new Vector3(1, 0, 0), mesh.vertices[0]);
		Assert.Equal(new Vector3(2, 0, 1), mesh.vertices[3]);
		// Quad two's triangles are quad one's 0,2,1,1,2,3 plus its base index 4; uv[23] is quad
		// six's last, far corner.
		Assert.Equal(new[] { 4, 6, 5, 5, 6, 7 }, mesh.triangles[6..12]);
		Assert.Equal(new Vector2(1, 1), mesh.uv[23]);
	}

	[Fact]
	public void EraseModeMarksDeletableCellsUnlessRestricted () {
		Cell[,] cells;
		GridRenderer grid = NewGrid(out cells);
		cells[0, 0].RailPair.CanDelete = true;
		cells[1, 1].RailPair.CanDelete = true;
		cells[2, 1].deleteRestricted = true;
		grid.RebuildMesh(GridRenderer.MeshType.Erase);

		Mesh mesh = grid.GetComponent<MeshFilter>().mesh;
		// Vertex 0 at (2,0,0) is the penalty cell and vertex 4 at (1,0,1) is the plain cell with
		// CanDelete; the deep and delete-restricted cells get no quad.
		Assert.Equal(new[] { Red, Red }, QuadColours(mesh));
		Assert.Equal(new Vector3(2, 0, 0), mesh.vertices[0]);
		Assert.Equal(new Vector3(1, 0, 1), mesh.vertices[4]);
	}
}
