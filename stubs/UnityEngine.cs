// Stands in for the Unity engine, which can't run here: a plain hierarchy of objects, the host's loop
// (scenes, Awake, Start, Update, coroutines) and the UI, with only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine {

	public class Object {

		/// <summary>Copies a GameObject and its children into the loaded scene.</summary>
		public static Object Instantiate (Object original) => ((GameObject)original).Copy ();

		/// <summary>The components of the type in the loaded scene.</summary>
		public static T[] FindObjectsOfType<T> () => Application.roots.ToArray ().SelectMany (root => root.GetComponentsInChildren<T> ()).ToArray ();
	}

	public class GameObject : Object {

		public string name;
		public string tag = "Untagged";
		bool _active = true;
		List<Component> _components = new List<Component> ();

		/// <summary>Makes an object in the loaded scene.</summary>
		public GameObject (string name) {
			this.name = name;
			Application.roots.Add (this);
			AddComponent<Transform> ();
		}

		public Transform transform => (Transform)_components[0];
		public bool activeSelf => _active;
		public bool activeInHierarchy => _active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>Adds a component of the type; a Transform takes the place of the one there.</summary>
		public T AddComponent<T> () where T : Component, new() {
			T component = new T { gameObject = this };
			if (component is Transform) {
				_components.RemoveAll (c => c is Transform);
			}
			_components.Insert (component is Transform ? 0 : _components.Count, component);
			return component;
		}

		/// <summary>Shows or hides the object.</summary>
		public void SetActive (bool value) => _active = value;

		/// <summary>Finds an active object of the loaded scene by name.</summary>
		public static GameObject Find (string name) => Object.FindObjectsOfType<Transform> ().Select (t => t.gameObject).FirstOrDefault (go => go.name == name);

		/// <summary>The object's first component of the type.</summary>
		public T GetComponent<T> () => _components.OfType<T> ().FirstOrDefault ();

		/// <summary>The first component of the type here or in the children.</summary>
		public T GetComponentInChildren<T> () => GetComponentsInChildren<T> ().FirstOrDefault ();

		/// <summary>The components of the type here and in the children.</summary>
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) {
			List<T> found = new List<T> ();
			Collect (found, includeInactive);
			return found.ToArray ();
		}

		void Collect<T> (List<T> found, bool includeInactive) {
			if (includeInactive || activeInHierarchy) {
				found.AddRange (_components.OfType<T> ());
				foreach (Transform child in transform) {
					child.gameObject.Collect (found, includeInactive);
				}
			}
		}

		/// <summary>Calls the method of each of the object's scripts that has it.</summary>
		public void SendMessage (string methodName, object value) {
			foreach (MonoBehaviour script in _components.OfType<MonoBehaviour> ().ToArray ()) {
				Application.Send (script, methodName, value);
			}
		}

		internal GameObject Copy () {
			GameObject copy = new GameObject (name) { tag = tag, _active = _active };
			copy._components = _components.Select (c => c.Clone (copy)).ToList ();
			foreach (Transform child in transform) {
				child.gameObject.Copy ().transform.SetParent (copy.transform);
			}
			return copy;
		}
	}

	public class Component : Object {

		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string name => gameObject.name;
		public string tag => gameObject.tag;

		/// <summary>The object's first component of the type.</summary>
		public T GetComponent<T> () => gameObject.GetComponent<T> ();

		/// <summary>The first component of the type here or in the children.</summary>
		public T GetComponentInChildren<T> () => gameObject.GetComponentInChildren<T> ();

		/// <summary>The components of the type here and in the children.</summary>
		public T[] GetComponentsInChildren<T> (bool includeInactive = false) => gameObject.GetComponentsInChildren<T> (includeInactive);

		internal virtual Component Clone (GameObject owner) {
			Component copy = (Component)MemberwiseClone ();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Transform : Component, IEnumerable {

		public Vector3 localPosition;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		Transform _parent;
		List<Transform> _children = new List<Transform> ();

		public Transform parent => _parent;

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		/// <summary>Moves the object under another parent, or to the root.</summary>
		public void SetParent (Transform parent) {
			if (_parent == null) {
				Application.roots.Remove (gameObject);
			} else {
				_parent._children.Remove (this);
			}
			_parent = parent;
			if (parent == null) {
				Application.roots.Add (gameObject);
			} else {
				parent._children.Add (this);
			}
		}

		/// <summary>The child of that name.</summary>
		public Transform Find (string name) => _children.Find (child => child.name == name);

		/// <summary>The child of that name.</summary>
		public Transform FindChild (string name) => Find (name);

		/// <summary>The children, in order.</summary>
		public IEnumerator GetEnumerator () => _children.ToList ().GetEnumerator ();

		internal override Component Clone (GameObject owner) {
			Transform copy = (Transform)base.Clone (owner);
			copy._parent = null;
			copy._children = new List<Transform> ();
			return copy;
		}
	}

	public class RectTransform : Transform {
	}

	public class Behaviour : Component {

		public bool enabled = true;
		internal bool _started;

		public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour {

		/// <summary>Runs the named method up to its first yield at once, the rest in later frames.</summary>
		public void StartCoroutine (string methodName) {
			Routine routine = new Routine { owner = this, name = methodName };
			routine.body = (IEnumerator)GetType ().GetMethod (methodName, Application.Methods).Invoke (this, null);
			if (routine.Step ()) {
				Application.routines.Add (routine);
			}
		}

		/// <summary>Stops the coroutines of this script that run the named method.</summary>
		public void StopCoroutine (string methodName) => Application.routines.RemoveAll (r => r.owner == this && r.name == methodName);
	}

	internal class Routine {

		public MonoBehaviour owner;
		public string name;
		public IEnumerator body;
		public int until;

		public bool ready => Application.frame >= until && !(body.Current is AsyncOperation load && !load.isDone);

		// runs to the next yield and sets the frame to resume in; false at the end
		public bool Step () {
			if (!body.MoveNext ()) {
				return false;
			}
			WaitForSeconds wait = body.Current as WaitForSeconds;
			until = Application.frame + (wait == null ? 1 : (int)Math.Round (wait.seconds / Application.step));
			return true;
		}
	}

	/// <summary>The host: the scenes in build order, the loaded one, and the frames.</summary>
	public static class Application {

		public static readonly List<(string name, Action build)> scenes = new List<(string name, Action build)> ();
		public static List<GameObject> roots = new List<GameObject> ();
		public static int loadedLevel = -1;
		public static bool hasQuit;

		internal const float step = 0.1f;
		internal const BindingFlags Methods = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		internal static int frame;
		internal static readonly List<Routine> routines = new List<Routine> ();
		static readonly List<AsyncOperation> _loads = new List<AsyncOperation> ();
		static int _pending = -1;

		/// <summary>Loads the named scene at the end of the frame.</summary>
		public static void LoadLevel (string name) => LoadLevel (scenes.FindIndex (s => s.name == name));

		/// <summary>Loads the scene of that index at the end of the frame.</summary>
		public static void LoadLevel (int index) => _pending = index;

		/// <summary>Loads the named scene over a few frames, once allowed.</summary>
		public static AsyncOperation LoadLevelAsync (string name) {
			AsyncOperation load = new AsyncOperation { scene = scenes.FindIndex (s => s.name == name) };
			_loads.Add (load);
			return load;
		}

		/// <summary>Ends the host's loop.</summary>
		public static void Quit () => hasQuit = true;

		/// <summary>Writes the address out: there is no browser.</summary>
		public static void OpenURL (string url) => Console.WriteLine ("open " + url);

		/// <summary>Runs one frame, and at its end loads a pending scene.</summary>
		public static void Frame () {
			foreach (Behaviour script in StartScripts ()) {
				Send (script, "Update");
			}
			frame++;
			foreach (Routine routine in routines.ToArray ()) {
				if (routine.ready && !routine.Step ()) {
					routines.Remove (routine);
				}
			}
			DG.Tweening.Tween.Tick (step);
			foreach (AsyncOperation load in _loads.ToArray ()) {
				if (load.progress < 0.9f) {
					load.progress = Math.Min (load.progress + 0.3f, 0.9f);
				} else if (load.allowSceneActivation) {
					_loads.Remove (load);
					load.progress = 1f;
					load.isDone = true;
					_pending = load.scene;
				}
			}
			if (_pending >= 0) {
				loadedLevel = _pending;
				_pending = -1;
				roots = new List<GameObject> ();
				routines.Clear ();
				scenes[loadedLevel].build ();
				foreach (MonoBehaviour script in Object.FindObjectsOfType<MonoBehaviour> ()) {
					Send (script, "Awake");
				}
				StartScripts ();
			}
		}

		// runs Start where due, and gives the enabled scripts
		static Behaviour[] StartScripts () {
			Behaviour[] scripts = Object.FindObjectsOfType<Behaviour> ().Where (b => b.enabled).ToArray ();
			foreach (Behaviour script in scripts.Where (b => !b._started)) {
				script._started = true;
				Send (script, "Start");
			}
			return scripts;
		}

		internal static void Send (Component component, string methodName, params object[] args) => component.GetType ().GetMethod (methodName, Methods)?.Invoke (component, args);
	}

	public class AsyncOperation {

		public float progress;
		public bool isDone;
		public bool allowSceneActivation = true;
		internal int scene;
	}

	public class WaitForSeconds {

		internal readonly float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>Keeps strings by key in a file beside the program.</summary>
	public static class PlayerPrefs {

		static readonly string _file = Path.Combine (AppContext.BaseDirectory, "PlayerPrefs.txt");
		static readonly Dictionary<string, string> _values = File.Exists (_file)
			? File.ReadAllLines (_file).Select (line => line.Split ('=', 2)).ToDictionary (pair => pair[0], pair => pair[1])
			: new Dictionary<string, string> ();

		/// <summary>The string kept under the key, or the default.</summary>
		public static string GetString (string key, string defaultValue) => _values.TryGetValue (key, out string value) ? value : defaultValue;

		/// <summary>Keeps the string under the key.</summary>
		public static void SetString (string key, string value) => _values[key] = value;

		/// <summary>Writes what is kept to the file.</summary>
		public static void Save () => File.WriteAllLines (_file, _values.Select (pair => pair.Key + "=" + pair.Value));

		/// <summary>Forgets every key.</summary>
		public static void DeleteAll () => _values.Clear ();
	}

	public enum ScreenOrientation {
		LandscapeLeft
	}

	public static class Screen {

		public static ScreenOrientation orientation;
		public const int width = 800;
	}

	public static class Random {

		static readonly System.Random _random = new System.Random ();

		/// <summary>A number from min up to, but not including, max.</summary>
		public static int Range (int min, int max) => _random.Next (min, max);
	}

	public struct Vector3 {

		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float k) { return new Vector3 (a.x * k, a.y * k, a.z * k); }

		/// <summary>The distance between two points.</summary>
		public static float Distance (Vector3 a, Vector3 b) {
			Vector3 d = a - b;
			return (float)Math.Sqrt (d.x * d.x + d.y * d.y + d.z * d.z);
		}

		public override string ToString () => string.Format ("({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
	}

	/// <summary>Walks its object straight to the destination at a fixed speed.</summary>
	public class NavMeshAgent : Behaviour {

		const float Speed = 2f;
		Vector3 _destination;
		bool _stopped = true;

		public bool pathPending => false;
		public float remainingDistance => Vector3.Distance (transform.position, _destination);

		/// <summary>Sets off toward the point.</summary>
		public void SetDestination (Vector3 target) {
			_destination = target;
			_stopped = false;
		}

		/// <summary>Halts the walk.</summary>
		public void Stop () => _stopped = true;

		void Update () {
			float left = remainingDistance;
			if (!_stopped && left > 0) {
				transform.position += (_destination - transform.position) * (Math.Min (Speed * Application.step, left) / left);
			}
		}
	}

	/// <summary>Keeps the state it plays and its parameters; there is no art to play.</summary>
	public class Animator : Behaviour {

		readonly Dictionary<string, object> _parameters = new Dictionary<string, object> ();

		public string state { get; private set; }

		/// <summary>Plays the named state.</summary>
		public void Play (string stateName) => state = stateName;

		/// <summary>Sets a float parameter.</summary>
		public void SetFloat (string name, float value) => _parameters[name] = value;

		/// <summary>Sets a bool parameter.</summary>
		public void SetBool (string name, bool value) => _parameters[name] = value;

		/// <summary>A bool parameter, false until set.</summary>
		public bool GetBool (string name) => _parameters.TryGetValue (name, out object value) && (bool)value;

		/// <summary>The state playing on the layer.</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo (int layerIndex) => new AnimatorStateInfo ();
	}

	public struct AnimatorStateInfo {

		// a placeholder clip length in seconds: there are no clips
		public float length => 1f;
	}

	public class Collider : Behaviour {
	}

	public class BoxCollider : Collider {
	}

	public class Rigidbody : Component {

		public bool isKinematic;
	}

	public class AudioSource : Behaviour {
	}
}

namespace UnityEngine.Events {

	public delegate void UnityAction ();

	public class UnityEvent {

		UnityAction _calls;

		/// <summary>Calls the listener on each Invoke.</summary>
		public void AddListener (UnityAction call) => _calls += call;

		/// <summary>Calls every listener.</summary>
		public void Invoke () => _calls?.Invoke ();
	}
}

namespace UnityEngine.UI {

	public class Button : Behaviour {

		public bool interactable = true;
		public UnityEvent onClick = new UnityEvent ();

		/// <summary>The host's click: runs the listeners while the button can be clicked.</summary>
		public void OnPointerClick () {
			if (interactable) {
				onClick.Invoke ();
			}
		}

		internal override Component Clone (GameObject owner) {
			Button copy = (Button)base.Clone (owner);
			copy.onClick = new UnityEvent ();
			return copy;
		}
	}

	public class Text : Behaviour {

		public string text;
	}

	public class Slider : Behaviour {

		public float value;
	}
}
