/*
 * Each Awake overwrites instance, so it holds the last one woken.
 */
using UnityEngine;

public class ResourceRefs : MonoBehaviour {
	public static ResourceRefs instance;
	public Material gridMaterial;

	void Awake () {
		instance = this;
	}
}
