// Stand-in for the Unity engine (UnityEngine): objects, components and the members the scripts call, as plain state.
// It draws nothing and plays no sound; Host.cs runs the frames and the life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Keeps Unity's objects, components, transform hierarchy, textures and settings as plain
	/// fields and lists, with each new GameObject added to Host.objects. Attaching, waking,
	/// cloning, destroying, message calls and coroutine steps are handed to Host. Turning an object
	/// or script on or off passes the live scripts from before and after the change to
	/// Host.Changed.
	/// </summary>
	public class Object
	{
		public string name;
		internal bool destroyed, dying;

		static bool Dead(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		/// <summary>A destroyed object compares equal to null.</summary>
		public static bool operator ==(Object a, Object b)
		{
			if (Dead(a) || Dead(b))
				return Dead(a) && Dead(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !Dead(o);
		}

		public override bool Equals(object o)
		{
			return this == (o as Object);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Gives only the name, while Unity adds the type in parentheses after it.
		/// </summary>
		public override string ToString()
		{
			return name;
		}

		public static void Destroy(Object o)
		{
			Host.Destroy(o);
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? ((Component)o).gameObject;
			go.transform.root.gameObject.keep = true;
		}

		/// <summary>
		/// Casts the original to GameObject, so passing a component throws here, while Unity clones
		/// the component's object and returns the cloned component.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			return Host.Clone((GameObject)original);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject go = Host.Clone((GameObject)original);
			go.transform.position = position;
			go.transform.rotation = rotation;
			return go;
		}
	}

	public class GameObject : Object
	{
		public int layer;
		public Transform transform;
		internal bool activeSelf_ = true, keep, prefab;
		internal List<Component> components = new List<Component>();

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)Host.Attach(this, typeof(Transform));
			Host.objects.Add(this);
		}

		public GameObject() : this("GameObject")
		{
		}

		public bool activeSelf { get { return activeSelf_; } }

		public bool activeInHierarchy
		{
			get { return activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (value == activeSelf_)
				return;
			List<Behaviour> before = Host.Live(this);
			activeSelf_ = value;
			Host.Changed(before, Host.Live(this));
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component c = Host.Attach(this, type);
			Host.Wake(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return (T)GetComponent(typeof(T));
		}

		void Collect(Type type, bool all, List<Component> found)
		{
			if (!all && !activeInHierarchy)
				return;
			foreach (Component c in components)
				if (type.IsInstanceOfType(c))
					found.Add(c);
			foreach (Transform child in transform.children)
				child.gameObject.Collect(type, all, found);
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			foreach (Component c in components)
				if (c is T)
					found.Add((T)c);
			return found.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found);
			return found.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), false), delegate(Component c) { return (T)c; });
		}

		public Component GetComponentInChildren(Type type)
		{
			Component[] found = GetComponentsInChildren(type);
			return found.Length > 0 ? found[0] : null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return (T)GetComponentInChildren(typeof(T));
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		/// <summary>Calls the method of that name on every script of this object (not its children).</summary>
		public void SendMessage(string method, object value)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour)
					Host.Call(c, method, value);
		}

		public void SendMessage(string method)
		{
			SendMessage(method, null);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Host.objects)
				if (go.name == name && !go.prefab && go.activeInHierarchy && !go.destroyed)
					return go;
			return null;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awake, started;

		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type) { return gameObject.GetComponentsInChildren(type); }
		public T[] GetComponentsInChildren<T>() where T : Component { return gameObject.GetComponentsInChildren<T>(); }

		public void SendMessage(string method, object value)
		{
			gameObject.SendMessage(method, value);
		}
	}

	public class Behaviour : Component
	{
		bool enabled_ = true;

		/// <summary>Turning a live script on or off sends OnEnable or OnDisable; a disabled script gets no Update.</summary>
		public bool enabled
		{
			get { return enabled_; }
			set
			{
				if (value == enabled_)
					return;
				List<Behaviour> before = Host.Live(gameObject);
				enabled_ = value;
				Host.Changed(before, Host.Live(gameObject));
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = this;
			c.routine = routine;
			Host.Resume(c);
			if (!c.done)
				Host.coroutines.Add(c);
			return c;
		}
	}

	public class YieldInstruction
	{
	}

	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;
		internal int frame;
		internal bool done;
	}

	public class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public class HideInInspector : Attribute
	{
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		Transform parent_;
		internal List<Transform> children = new List<Transform>();

		/// <summary>Keeps the world position, rotation and scale, as the engine does.</summary>
		public Transform parent
		{
			get { return parent_; }
			set
			{
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				if (parent_ != null)
					parent_.children.Remove(this);
				parent_ = value;
				if (value != null)
					value.children.Add(this);
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
				rotation = r;
				position = p;
			}
		}

		public Transform root { get { return parent_ == null ? this : parent_.root; } }

		public Vector3 lossyScale
		{
			get { return parent_ == null ? localScale : Vector3.Scale(parent_.lossyScale, localScale); }
		}

		public Vector3 position
		{
			get { return parent_ == null ? localPosition : parent_.TransformPoint(localPosition); }
			set { localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parent_ == null ? localRotation : parent_.rotation * localRotation; }
			set { localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotation.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			return position + rotation * Vector3.Scale(lossyScale, p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(rotation) * (p - position), s = lossyScale;
			return new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
		}
	}

	public class Material : Object
	{
		/// <summary>
		/// Kept apart from the property table, so SetColor("_Color", c) leaves color unchanged; in
		/// Unity, color reads and writes the _Color property.
		/// </summary>
		public Color color = Color.white;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();

		public Material(string name)
		{
			this.name = name;
		}

		public Color GetColor(string property)
		{
			Color c;
			return colors.TryGetValue(property, out c) ? c : Color.white;
		}

		public void SetColor(string property, Color c)
		{
			colors[property] = c;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		public Bounds bounds;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class ParticleSystem : Component
	{
		public bool isPlaying;

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1f, volume = 1f;
		public bool loop;

		public bool isPlaying { get; private set; }

		/// <summary>
		/// Nothing is played, so isPlaying stays true until Stop, even without loop; in Unity it
		/// turns false once the clip has ended.
		/// </summary>
		public void Play()
		{
			isPlaying = clip != null;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float aspect = 0.6f;

		/// <summary>The first live camera of the scene.</summary>
		public static Camera main
		{
			// Takes the first camera on an active object, with no check of the MainCamera tag or
			// of enabled, both of which Unity requires.
			get
			{
				foreach (GameObject go in Host.objects)
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && !go.prefab && go.activeInHierarchy)
						return c;
				}
				return null;
			}
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y)
		{
			return pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color c)
		{
			pixels[y * width + x] = c;
		}

		public Color[] GetPixels(int x, int y, int w, int h)
		{
			Color[] block = new Color[w * h];
			for (int j = 0; j < h; j++)
				Array.Copy(pixels, (y + j) * width + x, block, j * w, w);
			return block;
		}

		public void SetPixels(int x, int y, int w, int h, Color[] block)
		{
			for (int j = 0; j < h; j++)
				Array.Copy(block, j * w, pixels, (y + j) * width + x, w);
		}

		/// <summary>Nothing is drawn here, so the screen reads as black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int w = Math.Min((int)source.width, width - destX), h = Math.Min((int)source.height, height - destY);
			Color[] black = new Color[w * h];
			for (int i = 0; i < black.Length; i++)
				black[i] = Color.black;
			SetPixels(destX, destY, w, h, black);
		}

		/// <summary>
		/// Does nothing in this stub; in Unity, Apply uploads the changed pixels to the graphics
		/// card.
		/// </summary>
		public void Apply()
		{
		}
	}

	public static class Screen
	{
		public static int width = 240, height = 400;
	}

	public static class RenderSettings
	{
		public static float fogEndDistance = 300f;
	}

	public static class SystemInfo
	{
		public static string operatingSystem = "Android OS 4.4";
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public static class LayerMask
	{
		/// <summary>The layer table is a project setting; the host fills Host.layers.</summary>
		public static int NameToLayer(string name)
		{
			int layer;
			return Host.layers.TryGetValue(name, out layer) ? layer : -1;
		}
	}

	public enum KeyCode { None, Space, Escape }

	public enum SystemLanguage { English, German, French, Spanish, Russian, Unknown }

	public static class Input
	{
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
	}

	public static class Application
	{
		public static string persistentDataPath = System.IO.Path.GetTempPath();
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static int targetFrameRate;
		public static int loadedLevel { get; internal set; }
		public static int levelCount { get { return Host.levelCount; } }

		/// <summary>The level is built at the end of the frame.</summary>
		public static void LoadLevel(int index)
		{
			Host.pendingLevel = index;
		}

		public static void Quit()
		{
			Host.Broadcast("OnApplicationQuit", null);
			Host.quit = true;
		}
	}
}
