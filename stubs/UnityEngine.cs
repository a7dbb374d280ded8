// Stand-in for the Unity engine, which can't run here: only the members that the game's scripts
// call, enough for them to run. The host's part (creating objects, calling Start, Update and
// FixedUpdate) is left to whoever drives it, as Unity does it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () where T : class { return gameObject.GetComponent<T>(); }
	}

	public class MonoBehaviour : Component {
	}

	public class GameObject : Object {
		// Every object of the scene, in the order it was made, as the engine keeps them.
		public static readonly List<GameObject> scene = new List<GameObject>();

		readonly List<Component> _components = new List<Component>();
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public T AddComponent<T> () where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			_components.Add(component);
			Call(component, "Awake");
			return component;
		}

		public T GetComponent<T> () where T : class {
			foreach (Component component in _components) {
				if (component is T) {
					return component as T;
				}
			}
			return null;
		}

		/// <summary>
		/// A component without the method is skipped silently in this stub, whereas Unity's
		/// SendMessage by default logs an error when nothing receives it.
		/// </summary>
		public void SendMessage (string methodName) {
			foreach (Component component in _components.ToArray()) {
				Call(component, methodName);
			}
		}

		static void Call (Component component, string methodName) {
			MethodInfo method = component.GetType().GetMethod(methodName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (method != null) {
				method.Invoke(component, null);
			}
		}
	}

	public class Transform : Component {
		public Vector3 position;
		public Transform parent;
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 operator + (Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	}

	public struct Color32 {
		public byte r, g, b, a;
		public Color32 (byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Bounds {
		public Vector3 center, size;
		public Bounds (Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 min { get { return new Vector3(center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2); } }
	}

	public class Mesh : Object {
		public Vector3[] vertices, normals;
		public Vector2[] uv;
		public Color32[] colors32;
		public int[] triangles;

		public void Clear () {
			vertices = normals = null;
			uv = null;
			colors32 = null;
			triangles = null;
		}

		// Bounds are the renderer's business, which isn't here.
		public void RecalculateBounds () {
		}
	}

	public class MeshFilter : Component {
		public Mesh mesh = new Mesh();
	}

	public class Renderer : Component {
		public Material material;
		public Rendering.ShadowCastingMode shadowCastingMode;
		public bool receiveShadows;
	}

	public class MeshRenderer : Renderer {
	}

	namespace Rendering {
		public enum ShadowCastingMode { Off, On }
	}

	public class Material : Object {
		public Texture mainTexture;
		public Vector2 mainTextureOffset;

		public Material () {
		}

		public Material (Material source) {
			name = source.name;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
		}
	}

	public class Texture : Object {
	}

	public class Texture2D : Texture {
		public byte[] EncodeToPNG () {
			throw new NotSupportedException("The engine's image encoder isn't here.");
		}
	}

	public class TextAsset : Object {
		public byte[] bytes;
	}

	public static class Resources {
		// Finds path under Application.dataPath/Resources, whatever the file's extension.
		public static Object Load (string path, Type type) {
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
			string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*") : new string[0];
			if (files.Length == 0) {
				return null;
			}
			// Only a TextAsset gets the file's content here; a Material or Texture2D comes back
			// empty, whereas Unity loads the asset itself.
			Object found = type == typeof(TextAsset) ? new TextAsset { bytes = File.ReadAllBytes(files[0]) }
				: type == typeof(Material) ? new Material() : new Texture2D();
			found.name = Path.GetFileName(path);
			return found;
		}
	}

	public class ParticleSystem : Component {
		public float startLifetime, emissionRate;
		public bool enableEmission = true;
		// Particles emitted so far; there is no renderer to show them.
		public int particleCount;

		/// <summary>
		/// Emit only adds to particleCount, which never falls here, unlike Unity's count of live
		/// particles.
		/// </summary>
		public void Emit (int count) {
			particleCount += count;
		}
	}

	/// <summary>
	/// Values live in memory for this process only, unlike Unity, which keeps PlayerPrefs on disk
	/// between runs.
	/// </summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public static bool HasKey (string key) { return _values.ContainsKey(key); }
		public static void SetFloat (string key, float value) { _values[key] = value; }
		public static void SetInt (string key, int value) { _values[key] = value; }
		public static void SetString (string key, string value) { _values[key] = value; }
		public static float GetFloat (string key, float defaultValue) { return Get(key, defaultValue); }
		public static int GetInt (string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString (string key, string defaultValue) { return Get(key, defaultValue); }

		static T Get<T> (string key, T defaultValue) {
			object value;
			return _values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine(message); }
	}

	public static class Time {
		// Set by the host before each frame.
		public static float deltaTime;
	}

	public static class Application {
		// The folder that holds Resources, and the loaded scene's name; set by the host.
		public static string dataPath = AppContext.BaseDirectory;
		public static string loadedLevelName = string.Empty;
	}

	public class RequireComponent : Attribute {
		/// <summary>
		/// The required type is ignored in this stub, whereas Unity adds that component when a
		/// component marked with this attribute is added.
		/// </summary>
		public RequireComponent (Type requiredComponent) { }
	}

	public class AddComponentMenu : Attribute {
		public AddComponentMenu (string menuName) { }
	}

	public class HideInInspector : Attribute {
	}
}
