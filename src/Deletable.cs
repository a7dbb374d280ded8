/// <summary>
/// The grid test draws a penalty of 100 as price −100.
/// </summary>
public class Deletable {
	public int penalty;
}
