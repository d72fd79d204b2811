// Stand-in for the engine's player loop: not the real engine. The host registers each scene as a
// builder and runs frames; a frame sends the scripts' messages in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public static class Engine {
	public const float step = 0.02f;
	public class Scene {
		public string name;
		public readonly List<GameObject> objects = new();
	}
	internal class Routine {
		public MonoBehaviour owner;
		public IEnumerator body;
		public Func<bool> ready;
		public bool done;
	}
	public static readonly List<Scene> scenes = new();
	public static readonly List<string> draws = new();
	public static bool fire;
	public static Touch[] touches = new Touch[0];
	public static Vector2? click;
	internal static bool fireBefore;
	internal static Scene building;
	internal static readonly List<Object> destroys = new();
	static readonly List<AsyncOperation> pending = new();
	static readonly List<Routine> routines = new();
	static readonly Dictionary<string, Action> builders = new();
	static int frame;

	public static void Register(string name, Action builder) => builders[name] = builder;

	public static void Reset() {
		scenes.Clear(); routines.Clear(); pending.Clear(); destroys.Clear(); draws.Clear();
		frame = 0;
		Time.time = 0;
		Time.timeScale = 1;
		fire = fireBefore = false;
		touches = new Touch[0];
		click = null;
		PlayerPrefs.Reload();
	}

	public static List<GameObject> Objects() => scenes.SelectMany(s => s.objects).Where(o => o.Live).ToList();

	static List<MonoBehaviour> Scripts() => Objects().SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();

	static void Send(string message) {
		foreach (var script in Scripts())
			if (script.enabled && script.gameObject.Live) Call(script, message);
	}

	internal static object Call(MonoBehaviour script, string method, params object[] args) =>
		script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);

	public static void Load(string name, bool additive = false) {
		if (!additive) Unload();
		scenes.Add(building = new Scene { name = name });
		builders[name]();
		foreach (var o in building.objects.ToList())
			foreach (var script in o.GetComponents<MonoBehaviour>())
				if (o.Live) Call(script, "Awake");
	}

	public static void Unload() {
		// Unity also sends OnDestroy to the scripts of unloaded scenes; this stub sends only
		// OnDisable.
		Send("OnDisable");
		foreach (var o in scenes.SelectMany(s => s.objects)) o.scene = null;
		scenes.Clear();
	}

	internal static AsyncOperation Queue(string scene, bool additive, int framesLater) {
		var load = new AsyncOperation { scene = scene, additive = additive, due = frame + framesLater };
		pending.Add(load);
		return load;
	}

	internal static Routine Run(MonoBehaviour owner, IEnumerator body) {
		var routine = new Routine { owner = owner, body = body };
		routines.Add(routine);
		Step(routine);
		return routine;
	}

	static void Step(Routine routine) {
		if (!routine.body.MoveNext()) {
			routine.done = true;
			return;
		}
		var yielded = routine.body.Current;
		int at = frame;
		float since = Time.time;
		var nested = yielded is IEnumerator inner ? Run(routine.owner, inner) : null;
		routine.ready = yielded switch {
			// A small margin keeps float sums of frame steps from adding a frame to a wait.
			WaitForSeconds wait => () => Time.time + 1e-4f >= since + wait.seconds,
			AsyncOperation load => () => load.isDone,
			IEnumerator => () => nested.done,
			_ => () => frame > at,
		};
	}

	/// <summary>
	/// Unity sends OnCollisionEnter2D to both objects, and OnTriggerEnter2D for triggers; here only
	/// the first object's scripts get a message, and a trigger gets none.
	/// </summary>
	public static void Collide(GameObject flyer, GameObject other) {
		if (flyer.GetComponents<Collider2D>().Any(c => c.isTrigger)) return;
		foreach (var script in flyer.GetComponents<MonoBehaviour>())
			Call(script, "OnCollisionEnter2D", new Collision2D { gameObject = other });
	}

	public static void Frame() {
		frame++;
		Time.time += Time.deltaTime;
		foreach (var script in Scripts())
			if (script.enabled && !script.started) {
				script.started = true;
				Call(script, "Start");
			}
		Send("FixedUpdate");
		foreach (var body in Objects().SelectMany(o => o.GetComponents<Rigidbody2D>())) {
			body.velocity.x += body.force.x * Time.deltaTime;
			body.velocity.y += (body.force.y - 9.81f * body.gravityScale) * Time.deltaTime;
			body.force = default;
			body.transform.position.x += body.velocity.x * Time.deltaTime;
			body.transform.position.y += body.velocity.y * Time.deltaTime;
		}
		Send("Update");
		foreach (var routine in routines.ToList())
			if (!routine.done && routine.owner.gameObject.scene != null && routine.ready()) Step(routine);
		routines.RemoveAll(r => r.done || r.owner.gameObject.scene == null);
		draws.Clear();
		foreach (var script in Scripts())
			if (script.enabled) {
				GUI.enabled = true;
				// Unity may call OnGUI several times a frame, once per event; here it runs once.
				Call(script, "OnGUI");
			}
		click = null;
		foreach (var load in pending.Where(p => p.due <= frame).ToList()) {
			pending.Remove(load);
			Load(load.scene, load.additive);
			load.progress = 1;
			load.isDone = true;
		}
		foreach (var obj in destroys) {
			if (obj is GameObject o) {
				o.scene?.objects.Remove(o);
				o.scene = null;
			}
			if (obj is Component c) c.gameObject.components.Remove(c);
		}
		destroys.Clear();
		fireBefore = fire;
	}
}

}
