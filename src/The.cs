/// <summary>
/// Global slots: Game.Awake fills Game, and ZenMode holds for the whole process.
/// </summary>
public static class The {
	public static Game Game;
	public static bool ZenMode;
}
