/*
 * Turns the vertex, triangle, UV and normal arrays assigned before Start into a mesh with its own
 * renderer and material.
 */
using UnityEngine;

[AddComponentMenu("")]
public class LandscapeChunk : MonoBehaviour {
	
	public Vector3[] vertices;
	public int[] triangles;
	public Vector2[] uv;
	public Vector3[] normals;
	
	public Material material;
	
	Mesh _mesh;
	
	// Use this for initialization
	void Start () {
		MeshRenderer rndr = gameObject.AddComponent<MeshRenderer>();
		rndr.material = material;
		rndr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		rndr.receiveShadows = true;
		_mesh = gameObject.AddComponent<MeshFilter>().mesh;
		
		_mesh.vertices = vertices;
		_mesh.normals = normals;
		_mesh.uv = uv;
		// Triangles are assigned after vertices because Unity checks their indices against the
		// current vertex count.
		_mesh.triangles = triangles;
		
		_mesh.RecalculateBounds();
	}
}
