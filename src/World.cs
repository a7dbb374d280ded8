/*
 * Fills a width × height grid indexed [x, z]; cell (x, z) spans (x, 0, z) to (x+1, 0, z+1).
 */
using UnityEngine;

public class World {
	public Cell[,] Cells;

	public World (int width, int height) {
		Cells = new Cell[width, height];
		for (int z = 0; z < height; z++) {
			for (int x = 0; x < width; x++) {
				Cells[x, z] = new Cell();
				Cells[x, z].Bounds = new Bounds(new Vector3(x + 0.5f, 0.0f, z + 0.5f), new Vector3(1.0f, 0.0f, 1.0f));
			}
		}
	}
}
