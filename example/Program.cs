// The start: it does the engine's part for the scripts in src/. Engine scenes are not written here,
// so it builds the four scenes that the scripts load by name, runs frames of 0.02 s and passes the
// typed commands on as input, until end of input or "quit".
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Builds the splash scene and runs its Awake calls before the first command is read.
Game.Start();
// Each typed line is handled by Game.Run; the loop ends at end of input or when Run returns false,
// which only "quit" does.
for (string line; (line = Console.ReadLine()) != null && Game.Run(line);) {}
// Unload sends OnDisable to every enabled script on a live object before the program exits.
Engine.Unload();

public static class Game {
	static readonly string[] flyers = { "Copter", "Avatar", "Eagle" };

	public static void Start() {
		// With the invariant culture, float.TryParse reads "0.5" with a dot and printed numbers
		// use dots whatever the machine's locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		// Reset clears scenes, routines, time, input and cached prefs, so Start can be called
		// again to begin from scratch.
		Engine.Reset();
		Engine.Register("Splash", () => Add<SplashScreen>(new GameObject("SplashScreen")).loadLevelName = "Home");
		Engine.Register("Home", Home);
		Engine.Register("Select2", Select2);
		Engine.Register("Main", Race);
		Engine.Load("Splash");
	}

	static void Home() {
		// The music source on this camera is created but left stopped, unlike the picker and race
		// cameras.
		var menu = Add<HomeMenu>(MainCamera(false));
		(menu.uiBG, menu.loadingOverlay, menu.elements) = Ui();
	}

	static void Select2() {
		var picker = Add<SelectCharStyled>(MainCamera(true));
		(picker.uiBG, picker.loadingOverlay, picker.elements) = Ui();
		// Flyers are handed over in the order of flyers, so choice 0 is Copter, 1 is Avatar and 2
		// is Eagle.
		picker.charsPrefabs = flyers.Select(name => {
			var flyer = new GameObject(name);
			flyer.AddComponent<Animator>();
			return flyer.transform;
		}).ToArray();
		// Five markers sit 4 units apart on the x axis, from -8 to 8.
		picker.markerLeft2 = At("markerLeft2", -8, 0).transform;
		picker.markerLeft = At("markerLeft", -4, 0).transform;
		picker.markerMiddle = At("markerMiddle", 0, 0).transform;
		picker.markerRight = At("markerRight", 4, 0).transform;
		picker.markerRight2 = At("markerRight2", 8, 0).transform;
	}

	static void Race() {
		// BackToMain's Update loads Home on a new tap, and a disabled script gets no Update, so it
		// starts off.
		Add<BackToMain>(MainCamera(true)).enabled = false;
		// Built before the flyers, so RaceTimer turns two of them off before their Awake.
		Add<RaceTimer>(new GameObject("RaceTimer"));
		new GameObject("CountdownTimer").AddComponent<GUIText>();
		new GameObject("Overlay").AddComponent<SpriteRenderer>();
		var distance = new GameObject("Distance").AddComponent<GUIText>();
		foreach (var name in flyers) {
			var flyer = new GameObject(name);
			// Gravity scale 0 keeps the physics step from pulling the flyer down; only added
			// forces move it in y.
			flyer.AddComponent<Rigidbody2D>().gravityScale = 0;
			flyer.AddComponent<Collider2D>();
			flyer.AddComponent<Animator>();
			var player = Add<PlayerController>(flyer);
			// Disabled, the controller gets no Start, FixedUpdate or Update until it is enabled.
			player.enabled = false;
			player.audioSource = Sound(flyer, "engine");
			player.smoke = new GameObject("smoke");
			// As a child, smoke counts as live only while its flyer does.
			player.smoke.transform.parent = flyer.transform;
			player.distance = distance;
		}
		var background = new GameObject("Background");
		background.AddComponent<Renderer>();
		Add<ScrollScript>(background).speed = 0.1f;
		Add<GameManager>(new GameObject("GameManager"));
		// "hit Rock" finds this object by name and collides the live flyer with it.
		At("Rock", 20, 0).tag = "Rock";
	}

	/// <summary>
	/// Places the camera at (0, 0.6, -10) and tags it so Camera.main finds it.
	/// </summary>
	static GameObject MainCamera(bool music) {
		var camera = At("Main Camera", 0, 0.6f);
		// At leaves z at 0, so it is set afterwards.
		camera.transform.position.z = -10;
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		var source = Sound(camera, "music");
		if (music) source.Play();
		return camera;
	}

	static (GameObject, GameObject, GameObject) Ui() {
		var background = new GameObject("uiBG");
		background.AddComponent<SpriteRenderer>();
		var overlay = new GameObject("loadingOverlay");
		// An inactive object is not live, so GameObject.Find misses it until it is shown.
		overlay.SetActive(false);
		return (background, overlay, new GameObject("elements"));
	}

	static GameObject At(string name, float x, float y) {
		var o = new GameObject(name);
		o.transform.position = new Vector3(x, y, 0);
		return o;
	}

	static AudioSource Sound(GameObject o, string clip) {
		var source = o.AddComponent<AudioSource>();
		// The clip's name is what AudioSource prints when it plays or stops.
		source.clip = new AudioClip { name = clip };
		return source;
	}

	// Adds a script and fills its empty textures, clips and skins with blank placeholders named
	// after their fields.
	static T Add<T>(GameObject o) where T : MonoBehaviour, new() {
		var script = o.AddComponent<T>();
		// Only public instance fields that are still null are filled: any Texture subtype, and
		// exactly AudioClip or GUISkin. For example, a Texture2D field named startt gets a
		// Texture2D named "startt", which then shows in draws as "button startt …".
		foreach (var field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
			if (field.GetValue(script) == null && (typeof(Texture).IsAssignableFrom(field.FieldType) || field.FieldType == typeof(AudioClip) || field.FieldType == typeof(GUISkin))) {
				var placeholder = (UnityEngine.Object)Activator.CreateInstance(field.FieldType);
				placeholder.name = field.Name;
				field.SetValue(script, placeholder);
			}
		return script;
	}

	public static bool Run(string line) {
		// Words after the first become floats, with NaN for any that do not parse. Numbers(count)
		// needs exactly count of them, all parsed: "wait soon" gives [NaN] and "click 1" has one
		// number, so both fall to the default case.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var n = words.Skip(1).Select(w => float.TryParse(w, out var v) ? v : float.NaN).ToArray();
		bool Numbers(int count) => n.Length == count && !n.Any(float.IsNaN);
		switch (words.FirstOrDefault()) {
			// A blank line has no words, so it does nothing.
			case null: break;
			case "quit": return false;
			case "wait" when Numbers(1): Frames(n[0]); break;
			// Fire stays down for every frame of the hold, but GetButtonDown is true only on the
			// first, because Engine.Frame records the previous state.
			case "hold" when Numbers(1):
				Engine.fire = true;
				Frames(n[0]);
				Engine.fire = false;
				break;
			// The click lasts one frame; the engine clears it after OnGUI.
			case "click" when Numbers(2):
				Engine.click = new Vector2(n[0], n[1]);
				Engine.Frame();
				break;
			case "swipe" when Numbers(1):
				// Begins a touch at the screen centre, (500, 300) at the fixed screen size, for
				// one frame, then moves it by n[0] pixels in x for a second frame.
				Engine.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(Screen.width / 2f, Screen.height / 2f) } };
				Engine.Frame();
				// Touch is a struct, so the array element is changed in place rather than through
				// a copy.
				Engine.touches[0].phase = TouchPhase.Moved;
				Engine.touches[0].position.x += n[0];
				Engine.Frame();
				Engine.touches = new Touch[0];
				break;
			case "hit" when words.Length == 2:
				var other = GameObject.Find(words[1]);
				// Objects lists only live objects, so the flyer found is one still active.
				var flyer = Engine.Objects().FirstOrDefault(o => o.GetComponent<PlayerController>() != null);
				if (other == null || flyer == null) Console.WriteLine("nothing to hit: " + line);
				else Engine.Collide(flyer, other);
				break;
			case "screen":
				Console.WriteLine("scenes: " + string.Join(", ", Engine.scenes.Select(s => s.name)));
				foreach (var draw in Engine.draws) Console.WriteLine("  " + draw);
				foreach (var o in Engine.Objects())
					Console.WriteLine($"{o.name} {o.transform.position}: {string.Join(", ", o.GetComponents<Component>().Skip(1))}");
				break;
			default: Console.WriteLine("unknown command or bad number: " + line); break;
		}
		return true;
	}

	static void Frames(float seconds) {
		// The frame count comes from the fixed step, not from the time scale: "wait 3.5" is 175
		// frames, and at a time scale of 1.02 "wait 1" still runs 50 frames but moves Time.time on
		// by 1.02 s.
		for (int i = Mathf.RoundToInt(seconds / Engine.step); i > 0; i--) Engine.Frame();
	}
}
