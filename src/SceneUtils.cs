/*
 * SceneName rereads Application.loadedLevelName on every access.
 */
using UnityEngine;

public static class SceneUtils {
	public static string SceneName { get { return Application.loadedLevelName; } }
}
