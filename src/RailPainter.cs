/*
 * Offered cells are kept once each; path cells are a plain list, so they may repeat.
 */
using System.Collections.Generic;

public class RailPainter {
	public UniqueList<Cell> AvailableCells = new UniqueList<Cell>();
	public IList<Cell> PathCells = new List<Cell>();
}
