/*
 * Awake publishes the game as The.Game. Update adds deltaTime × SpeedMultiplier to LevelTime
 * unless Paused, so 0.5 × 2 gives 1.0.
 */
using UnityEngine;

public class Game : MonoBehaviour {
	public float LevelTime;
	public float SpeedMultiplier = 1.0f;
	public bool Paused;
	public bool Cheated;
	public World World;
	public RailPainter Painter;

	void Awake () {
		The.Game = this;
	}

	void Update () {
		if (!Paused) {
			LevelTime += Time.deltaTime * SpeedMultiplier;
		}
	}
}
