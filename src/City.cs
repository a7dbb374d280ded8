/// <summary>
/// Empty type; a cell's City field holds one or null.
/// </summary>
public class City {
}
