/// <summary>
/// Contains tests membership through Array.IndexOf, so it uses default equality.
/// </summary>
public static class It {
	public static bool Contains<T> (T[] array, T value) {
		return System.Array.IndexOf(array, value) >= 0;
	}
}
