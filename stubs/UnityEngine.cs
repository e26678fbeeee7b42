// Stand-in for the Unity engine, not Unity: the members that this project uses, and Engine.runFrame,
// the engine's frame loop. It draws nothing, and AudioSource.Play only prints the clip's name.
global using Mathf = System.MathF;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public record struct Vector3 (float x, float y, float z) {
		public static Vector3 up => new Vector3 (0f, 1f, 0f);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => a + b * -1f;
		public static float Distance (Vector3 a, Vector3 b) { Vector3 d = a - b; return MathF.Sqrt (d.x * d.x + d.y * d.y + d.z * d.z); }
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp (t, 0f, 1f);
		public override string ToString () => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion {
		/// <summary>
		/// The body is empty here, so the rotation never changes. Unity's SetLookRotation turns the
		/// quaternion to face along view.
		/// </summary>
		public void SetLookRotation (Vector3 view) { }
	}

	public record struct Color (float r, float g, float b, float a = 1f);

	public static class Random {
		static System.Random random = new System.Random ();
		public static int Range (int min, int max) => random.Next (min, max);
		/// <summary>
		/// This can never return max, because NextDouble stays below 1. Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range (float min, float max) => min + (float)random.NextDouble () * (max - min);
	}

	public static class Time {
		public static float time, deltaTime;
	}

	public static class Debug {
		public static void Log (object message) => Console.WriteLine (message);
	}

	public record WaitForSeconds (float seconds);

	public enum TextAlignment { Left, Center }

	public class Material {
		public Color color;
	}

	public record AudioClip (string name);

	public class Object {
		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Component {
			GameObject copy = copyObject (original.gameObject);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy.GetComponent<T> ();
		}

		static GameObject copyObject (GameObject original) {
			GameObject copy = new GameObject (original.name) { tag = original.tag };
			foreach (Component c in original.components.Skip (1)) {
				Component cc = (Component)c.MemberwiseClone ();
				cc.gameObject = copy;
				if (cc is Renderer r) r.material = new Material { color = r.material.color };
				if (cc is Behaviour b) b.started = false;
				copy.components.Add (cc);
			}
			foreach (Transform child in original.transform.children)
				copyObject (child.gameObject).transform.SetParent (copy.transform);
			return copy;
		}

		public static void Destroy (GameObject g) => Engine.destroyed.Add (g);
		public static T FindObjectOfType<T> () => FindObjectsOfType<T> ().FirstOrDefault ();
		public static T[] FindObjectsOfType<T> () =>
			Engine.scene.Where (g => g.activeInHierarchy).SelectMany (g => g.components.OfType<T> ()).ToArray ();
	}

	public class GameObject : Object {
		public string name, tag;
		public bool activeSelf = true;
		internal List<Component> components = new List<Component> ();
		public Transform transform => (Transform)components [0];
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject (string name) {
			this.name = name;
			AddComponent<Transform> ();
			Engine.scene.Add (this);
		}

		public void SetActive (bool value) => activeSelf = value;
		public T AddComponent<T> () where T : Component, new () { T c = new T { gameObject = this }; components.Add (c); return c; }
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		/// <summary>
		/// This also finds components on inactive children. Unity's GetComponentInChildren skips
		/// inactive children by default.
		/// </summary>
		public T GetComponentInChildren<T> () => GetComponentsInChildren<T> ().FirstOrDefault ();
		public T[] GetComponentsInChildren<T> () =>
			components.OfType<T> ().Concat (transform.children.SelectMany (t => t.gameObject.GetComponentsInChildren<T> ())).ToArray ();
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag (string tag) => Engine.scene.FirstOrDefault (g => g.activeInHierarchy && g.tag == tag);
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
		public Transform parent;
		internal List<Transform> children = new List<Transform> ();
		public void SetParent (Transform p) { parent = p; p.children.Add (this); }
	}

	public class Behaviour : Component {
		public bool enabled = true;
		internal bool started;
	}

	public class MonoBehaviour : Behaviour {
		public Coroutine StartCoroutine (IEnumerator routine) => new Coroutine (this, routine).step ();
	}

	public record Coroutine (MonoBehaviour owner, IEnumerator routine) {
		internal float until;
		internal Coroutine step () {
			Engine.coroutines.Remove (this);
			if (routine.MoveNext ()) {
				// A coroutine that yields null or a zero wait in Start or Update gets until equal
				// to Time.time. That makes it due again in the same frame's coroutine pass,
				// whereas Unity resumes it in the next frame.
				until = Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0f);
				Engine.coroutines.Add (this);
			}
			return this;
		}
	}

	public class Renderer : Component {
		public Material material = new Material ();
	}

	public class TextMesh : Component {
		public string text;
		public TextAlignment alignment;
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public void Play () => isPlaying = true;
	}

	public class Animator : Behaviour {
		public string state;
		public void Play (string stateName) => state = stateName;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public void Play () => Debug.Log ("sound: " + clip.name);
	}

	public static class Engine {
		internal static List<GameObject> scene = new List<GameObject> ();
		internal static List<GameObject> destroyed = new List<GameObject> ();
		internal static List<Coroutine> coroutines = new List<Coroutine> ();

		static void call (string method, bool starting = false) {
			foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour> ().Where (b => b.enabled && b.started != starting)) {
				b.started = true;
				b.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (b, null);
			}
		}

		// One frame as the engine runs it: time moves on, Start once, Update, the coroutines that are
		// due, LateUpdate, then the objects destroyed in the frame leave the scene.
		public static void runFrame (float deltaTime) {
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			call ("Start", true);
			call ("Update");
			foreach (Coroutine c in coroutines.ToList ())
				if (c.until <= Time.time && scene.Contains (c.owner.gameObject) && c.owner.gameObject.activeInHierarchy) c.step ();
			call ("LateUpdate");
			foreach (GameObject g in destroyed)
				foreach (Transform t in g.GetComponentsInChildren<Transform> ()) scene.Remove (t.gameObject);
			destroyed.Clear ();
		}
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		public static string loadedScene;
		// Scenes are not written: loading one empties the current scene and keeps its name.
		public static void LoadScene (string name) {
			Engine.scene.Clear ();
			Engine.coroutines.Clear ();
			loadedScene = name;
		}
	}
}
