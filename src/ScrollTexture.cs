/*
 * Shifts the renderer's main texture offset by speed each physics step while the game isn't
 * paused.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour
{
	public Vector2 speed;
	
	Vector2 offset = new Vector2(0, 0);

	private void FixedUpdate() {
		if (!The.Game.Paused) {
			offset += speed;
			GetComponent<Renderer>().material.mainTextureOffset = offset;
		}
	}
}
