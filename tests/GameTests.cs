using UnityEngine;
using Xunit;

// The game's state is static, as in the game: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	// A fresh Game, woken as the engine adds it.
	public static Game NewGame () {
		The.ZenMode = false;
		return new GameObject("Game").AddComponent<Game>();
	}

	[Fact]
	public void LevelTimeMovesBySpeedAndStandsWhenPaused () {
		Game game = NewGame();
		Assert.Same(game, The.Game);
		Time.deltaTime = 0.5f;
		game.SpeedMultiplier = 2.0f;
		game.gameObject.SendMessage("Update");
		Assert.Equal(1.0f, game.LevelTime);
		game.Paused = true;
		game.gameObject.SendMessage("Update");
		Assert.Equal(1.0f, game.LevelTime);
	}
}
