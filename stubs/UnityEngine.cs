// A plain stand-in for the game engine's API (namespaces UnityEngine and UnityEngine.UI). The
// engine is not on these machines and is not rebuilt: this holds only the members that src/ and
// start/ call, each doing the plain thing its name says. No physics engine, renderer or audio;
// start/Program.cs does the engine's part of a frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		// A missing object tests false, as in "if (m_Car)"
		public static implicit operator bool (Object o) { return o != null; }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Component GetComponent (Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class MonoBehaviour : Component { }

	public class GameObject : Object
	{
		// The objects of the loaded scene
		public static List<GameObject> scene = new List<GameObject>();

		public string name;
		public bool active = true;
		public Transform transform;
		private List<Component> components = new List<Component>();

		public GameObject (string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			scene.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public void SetActive (bool value) { active = value; }

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public Component GetComponent (Type type) { return components.Find(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T> () where T : Component { return GetComponent(typeof(T)) as T; }

		// Calls the method of that name on each component that has one
		public void SendMessage (string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
			{
				MethodInfo method = c.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (method != null) method.Invoke(c, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new object[] { value }, null);
			}
		}

		string path { get { return (transform.parent ? transform.parent.gameObject.path : "") + "/" + name; } }

		// Finds an object by its full path, such as "/CanvasEdy/TextSpeed"
		public static GameObject Find (string name) { return scene.Find(o => o.path == name); }
	}

	public class Transform : Component
	{
		public Transform parent;
		public Vector3 position;
		public Vector3 localEulerAngles;

		// The heading alone (localEulerAngles.y, degrees) turns these
		public Vector3 forward { get { double y = localEulerAngles.y * Math.PI / 180; return new Vector3((float)Math.Sin(y), 0, (float)Math.Cos(y)); } }
		public Vector3 right { get { double y = localEulerAngles.y * Math.PI / 180; return new Vector3((float)Math.Cos(y), 0, -(float)Math.Sin(y)); } }
	}

	public enum ForceMode { VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public void AddForce (Vector3 force, ForceMode mode) { velocity = velocity + force; }
	}

	public enum LightShadows { None, Soft }

	public class Light : Component
	{
		public LightShadows shadows;
	}

	public class Material : Object
	{
		private Dictionary<string, float> floats = new Dictionary<string, float>();
		public void SetFloat (string name, float value) { floats[name] = value; }
		public float GetFloat (string name) { float value; floats.TryGetValue(name, out value); return value; }
	}

	public class Animation : Component
	{
		public bool isPlaying;
		public void Play () { isPlaying = true; }
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
	}

	public enum KeyCode { LeftShift, RightShift, Escape, P, T, E, R, PageUp, PageDown, Return, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, I, C, F1, F2, F3, F4, F5, F6, M, N, V, B, H, F12 }

	// What the player presses and tilts, set by the program that runs the frames
	public static class Input
	{
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 acceleration = Vector3.zero;
		public static bool GetKey (KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyDown (KeyCode key) { return keysDown.Contains(key); }
		public static float GetAxis (string axisName) { float value; axes.TryGetValue(axisName, out value); return value; }
	}

	public static class Time
	{
		public static float timeScale = 1.0f;
		// A frame is 0.02 s of game time, scaled by timeScale
		public static float deltaTime { get { return 0.02f * timeScale; } }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine(message); }
		// Pauses the editor, which this stand-in has not: it only says so
		public static void Break () { Console.WriteLine("Break"); }
	}

	public static class Application
	{
		// The level last asked for, by index (int) or by name (string); null when none
		public static object levelToLoad = null;
		public static void LoadLevel (int index) { levelToLoad = index; }
		public static void LoadLevel (string name) { levelToLoad = name; }
	}

	public static class PlayerPrefs
	{
		private static Dictionary<string, int> ints = new Dictionary<string, int>();
		public static void SetInt (string key, int value) { ints[key] = value; }
		public static int GetInt (string key) { int value; ints.TryGetValue(key, out value); return value; }
	}

	public static class Mathf
	{
		public static float Clamp (float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static float MoveTowards (float current, float target, float maxDelta) { return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta; }
		public static float Sign (float f) { return f >= 0 ? 1 : -1; }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public override string ToString () { return string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z); }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Screen
	{
		public static int width = 1920;
		public static int height = 1080;
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		public static Color red { get { return new Color(1, 0, 0, 1); } }
		public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
	}

	public class GUIStyleState { public Color textColor; }
	public class GUIStyle { public GUIStyleState normal = new GUIStyleState(); }
	public class GUISkin : Object { }

	// Nothing is drawn: a label writes its text out, since that is how a player sees it here
	public static class GUI
	{
		public static GUISkin skin;
		public static void Box (Rect position, string text) { }
		public static void Label (Rect position, string text) { Console.WriteLine(text); }
		public static void Label (Rect position, string text, GUIStyle style) { Console.WriteLine(text); }
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
		public Color color;
	}
}
