/// <summary>
/// The grid test draws a plain cell with CanDelete set in erase mode.
/// </summary>
public class RailPair {
	public bool CanDelete;
}
