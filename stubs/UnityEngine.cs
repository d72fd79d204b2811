// Stand-in for the Unity engine's scripting API: not the real engine. Only the members that the
// game's scripts call, doing the plain work behind them; Engine.cs runs the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

public class Object {
	public string name;
	public static void Destroy(Object obj) => Engine.destroys.Add(obj);
}

public class GameObject : Object {
	public string tag = "Untagged";
	public bool activeSelf { get; private set; } = true;
	public readonly Transform transform;
	internal readonly List<Component> components = new();
	internal Engine.Scene scene = Engine.building;
	public GameObject(string name) {
		this.name = name;
		transform = AddComponent<Transform>();
		scene.objects.Add(this);
	}
	internal bool Live => scene != null && activeSelf && (transform.parent == null || transform.parent.gameObject.Live);
	public void SetActive(bool value) => activeSelf = value;
	public bool CompareTag(string tag) => this.tag == tag;
	public T AddComponent<T>() where T : Component, new() {
		var component = new T { gameObject = this };
		components.Add(component);
		return component;
	}
	public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
	public T[] GetComponents<T>() => components.OfType<T>().ToArray();
	public static GameObject Find(string name) => Engine.Objects().FirstOrDefault(o => o.name == name);
}

public class Component : Object {
	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Transform : Component {
	/// <summary>
	/// Position is a field here, so its parts can be set in place, as Program does with z; Unity's
	/// position is a property of a struct and does not allow that.
	/// </summary>
	public Vector3 position;
	public Vector3 localScale = Vector3.one;
	public Transform parent;
}

public class Behaviour : Component {
	public bool enabled = true;
	public override string ToString() => $"{GetType().Name} enabled={enabled}";
}

public class MonoBehaviour : Behaviour {
	internal bool started;
	public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
	public void StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Call(this, methodName));
}

public class HideInInspectorAttribute : Attribute {}

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public override string ToString() => $"({x:F2}, {y:F2})";
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 one => new Vector3(1, 1, 1);
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
		t = Math.Clamp(t, 0, 1);
		return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
	}
	public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static Color clear => new Color(0, 0, 0, 0);
}

public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
	public override string ToString() => $"({x:0.#}, {y:0.#}, {width:0.#}, {height:0.#})";
}

public static class Mathf {
	public static int RoundToInt(float f) => (int)Math.Round(f);
	public static float Abs(float f) => Math.Abs(f);
	public static float Sign(float f) => f >= 0 ? 1 : -1;
}

public static class Time {
	public static float time;
	public static float timeScale = 1;
	public static float deltaTime => Engine.step * timeScale;
	/// <summary>
	/// Unity smooths this over recent frames; here it is plain deltaTime.
	/// </summary>
	public static float smoothDeltaTime => deltaTime;
}

public static class Screen {
	/// <summary>
	/// Unity reports the real screen size; here it is fixed at 1000 by 600.
	/// </summary>
	public static int width = 1000, height = 600;
	public static bool fullScreen;
}

public class Camera : Behaviour {
	/// <summary>
	/// Unity's Camera.main takes the first enabled camera tagged MainCamera; this stub does not
	/// check enabled.
	/// </summary>
	public static Camera main => Engine.Objects().Where(o => o.CompareTag("MainCamera")).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
}

public class AudioClip : Object {}
public class Texture : Object {}
public class Texture2D : Texture {}
public class GUISkin : Object {}

public class AudioSource : Behaviour {
	public AudioClip clip;
	public bool mute;
	public float volume = 1;
	public bool isPlaying { get; private set; }
	public void Play() {
		isPlaying = true;
		if (!mute) Console.WriteLine($"{clip?.name} playing");
	}
	public void Stop() {
		if (isPlaying && !mute) Console.WriteLine($"{clip?.name} stopped");
		isPlaying = false;
	}
	public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) => Console.WriteLine($"sound {clip.name}");
	public override string ToString() => $"AudioSource {clip?.name} playing={isPlaying} mute={mute} volume={volume}";
}

public class Material {
	public Color color = new Color(1, 1, 1, 1);
	public Vector2 mainTextureOffset;
}

public class Renderer : Component {
	public Material material = new Material();
	public override string ToString() => $"Renderer offset={material.mainTextureOffset}";
}

public class SpriteRenderer : Renderer {
	public int sortingOrder;
	public override string ToString() => $"SpriteRenderer sortingOrder={sortingOrder}";
}

public class GUIText : Behaviour {
	public string text = "";
	public int fontSize;
	public Material material = new Material();
	public override string ToString() => $"GUIText \"{text}\" enabled={enabled}";
}

public class Animator : Behaviour {
	readonly Dictionary<string, bool> bools = new();
	public void SetBool(string name, bool value) => bools[name] = value;
	public override string ToString() => "Animator " + string.Join(" ", bools.Select(b => $"{b.Key}={b.Value}"));
}

public class Rigidbody2D : Component {
	public Vector2 velocity;
	public float gravityScale = 1;
	internal Vector2 force;
	public void AddForce(Vector2 force) { this.force.x += force.x; this.force.y += force.y; }
	public override string ToString() => $"Rigidbody2D velocity={velocity} gravityScale={gravityScale}";
}

public class Collider2D : Behaviour {
	public bool isTrigger;
	public override string ToString() => $"Collider2D isTrigger={isTrigger}";
}

public class Collision2D {
	public GameObject gameObject;
}

public enum TouchPhase { Began, Moved, Stationary }

public struct Touch {
	public TouchPhase phase;
	public Vector2 position;
}

public static class Input {
	public static Touch[] touches => Engine.touches;
	/// <summary>
	/// Unity reads buttons from its input settings; here only "Fire1" exists, driven by
	/// Engine.fire, and any other name gives false.
	/// </summary>
	public static bool GetButton(string buttonName) => buttonName == "Fire1" && Engine.fire;
	public static bool GetButtonDown(string buttonName) => GetButton(buttonName) && !Engine.fireBefore;
}

public static class GUI {
	public static GUISkin skin;
	public static bool enabled = true;
	public static Color backgroundColor;
	public static void DrawTexture(Rect position, Texture image) => Engine.draws.Add($"texture {image?.name} {position} enabled={enabled}");
	public static bool Button(Rect position, Texture image) {
		Engine.draws.Add($"button {image?.name} {position} enabled={enabled}");
		if (!enabled || Engine.click is not Vector2 click || !position.Contains(click)) return false;
		Engine.click = null;
		return true;
	}
}

public static class Application {
	public static AsyncOperation LoadLevelAsync(string name) => Engine.Queue(name, false, 1);
	public static void LoadLevelAdditive(string name) => Engine.Queue(name, true, 0);
	public static void LoadLevel(string name) => Engine.Queue(name, false, 0);
}

public class AsyncOperation {
	public float progress;
	public bool isDone;
	internal string scene;
	internal bool additive;
	internal int due;
}

public class WaitForSeconds {
	public readonly float seconds;
	public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class WaitForEndOfFrame {}

/// <summary>
/// Unity keeps prefs in platform storage; here they are key=value lines in a text file at path,
/// read once on first use.
/// </summary>
public static class PlayerPrefs {
	public static string path = "playerprefs.txt";
	static Dictionary<string, string> prefs;
	static Dictionary<string, string> Prefs => prefs ??= File.Exists(path)
		? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
		: new();
	internal static void Reload() => prefs = null;
	public static bool HasKey(string key) => Prefs.ContainsKey(key);
	public static string GetString(string key) => Prefs.GetValueOrDefault(key, "");
	public static void SetString(string key, string value) => Prefs[key] = value;
	public static void Save() => File.WriteAllLines(path, Prefs.Select(p => p.Key + "=" + p.Value));
}

}
