/*
 * xUnit tests play the game through Game.Run commands and then inspect engine state: loaded
 * scenes, the last frame's draw list, components found by object name, and captured console
 * output. Engine, Time, PlayerPrefs.path and Console are static, so tests share them; the assembly
 * attribute turns off parallel runs for that reason. The helpers build on one another: Start
 * begins a fresh game, ToRace drives it through the menu and picker into the race, and Fly also
 * starts the run.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh world with an empty prefs file and drives the game through the
// example's scenes and commands.
public class GameTests {
	/// <summary>
	/// Captures all console output, such as "sound …", "ad shown" and error lines. xUnit creates a
	/// new instance for each test, so each test gets a fresh writer.
	/// </summary>
	readonly StringWriter output = new();

	void Start(string prefs = "") {
		// Prefs are read lazily from path after Reset, so the path and its contents must be set
		// before Game.Start. For example, "audio=no" becomes the stored choice.
		PlayerPrefs.path = Path.GetTempFileName();
		File.WriteAllText(PlayerPrefs.path, prefs);
		// Redirected before Start, so output from the first scene load is captured too.
		Console.SetOut(output);
		Game.Start();
	}

	static void Run(params string[] commands) {
		foreach (var command in commands) Game.Run(command);
	}

	/// <summary>
	/// Find sees only live objects; a missing name throws a NullReferenceException here.
	/// </summary>
	static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
	static string[] Scenes => Engine.scenes.Select(s => s.name).ToArray();
	/// <summary>
	/// The spaces around the name keep "startt" from matching a longer texture name that contains
	/// it.
	/// </summary>
	static bool Drawn(string texture) => Engine.draws.Any(d => d.Contains(" " + texture + " "));
	static AudioSource Music => Camera.main.GetComponent<AudioSource>();
	static Vector3 CameraAt => Camera.main.transform.position;

	void ToRace(string prefs = "") {
		Start(prefs);
		// Waits out the splash, clicks Start, lets the picker load, moves the choice right once to
		// Avatar, confirms, then lets Main load.
		Run("wait 3.5", "click 500 252", "wait 0.1", "click 960 300", "click 505 495", "wait 0.1");
	}

	void Fly(string prefs = "") {
		ToRace(prefs);
		// Waits the half second before a tap counts, taps for one frame, then runs one more frame
		// so the run is under way.
		Run("wait 0.5", "hold 0.02", "wait 0.02");
	}

	[Fact]
	public void SplashShowsForThreeSecondsThenHomeLoadsBesideIt() {
		Start();
		// 2.9 s is 145 frames; by 3.1 s in all, Home has loaded beside Splash.
		Run("wait 2.9");
		Assert.Equal(new[] { "Splash" }, Scenes);
		Run("wait 0.2");
		Assert.Equal(new[] { "Splash", "Home" }, Scenes);
		Assert.Null(GameObject.Find("SplashScreen"));
	}

	[Fact]
	public void MusicFollowsTheStoredChoice() {
		Start();
		Run("wait 3.5");
		Assert.Equal("yes", PlayerPrefs.GetString("audio"));
		Assert.True(Music.isPlaying);
		Start("audio=no");
		Run("wait 3.5");
		Assert.True(Music.mute);
		Assert.False(Music.isPlaying);
		Run("click 500 252");
		// Muted, the Start click plays no click sound.
		Assert.DoesNotContain("sound clickSound", output.ToString());
	}

	[Fact]
	public void StartClicksHidesTheMenuAndLoadsThePicker() {
		Start();
		Run("wait 3.5", "click 500 252");
		Assert.Contains("sound clickSound", output.ToString());
		Assert.Null(GameObject.Find("elements"));
		Assert.NotNull(GameObject.Find("loadingOverlay"));
		Assert.Equal(10, Get<SpriteRenderer>("uiBG").sortingOrder);
		Run("wait 0.02");
		Assert.True(Drawn("emptyProgressBar"));
		Assert.Equal(new[] { "Select2" }, Scenes);
	}

	[Fact]
	public void SoundToggleIsStoredAndReadAtTheNextStart() {
		Start();
		Run("wait 3.5", "click 945 55", "wait 0.02");
		Assert.True(Music.mute);
		Assert.False(Music.isPlaying);
		Assert.True(Drawn("sound_off"));
		// Unload sends OnDisable, and after it the prefs file holds the toggled choice; Game.Start
		// then reuses the same path.
		Engine.Unload();
		Assert.Equal("audio=no", File.ReadAllText(PlayerPrefs.path).Trim());
		Game.Start();
		Run("wait 3.5");
		Assert.True(Music.mute);
		Run("click 945 55");
		Assert.False(Music.mute);
		Assert.True(Music.isPlaying);
	}

	[Fact]
	public void PickerMovesTheChoiceWithinBothEnds() {
		Start();
		// A left click at choice 0 stays at 0, and three right clicks stop at 2.
		Run("wait 3.5", "click 500 252", "wait 0.1", "click 40 300");
		Assert.Equal(0, SelectCharStyled.currentChar);
		Run("click 960 300", "click 960 300", "click 960 300");
		Assert.Equal(2, SelectCharStyled.currentChar);
		Assert.Equal("Eagle", SelectCharStyled.named);
		// A swipe of +100 moves the choice one step left, from Eagle to Avatar; the two -100
		// swipes move it back to 2.
		Run("swipe 100");
		Assert.Equal("Avatar", SelectCharStyled.named);
		Assert.True(Drawn("copter2"));
		Assert.Contains("display=True", Get<Animator>("Avatar").ToString());
		Assert.Contains("display=False", Get<Animator>("Eagle").ToString());
		Run("swipe -100", "swipe -100");
		Assert.Equal(2, SelectCharStyled.currentChar);
		Run("click 505 495", "wait 0.1");
		Assert.Equal(new[] { "Main" }, Scenes);
	}

	[Fact]
	public void RaceStartsOnATapAfterHalfASecond() {
		ToRace();
		Assert.Null(GameObject.Find("Copter"));
		Assert.Null(GameObject.Find("Eagle"));
		var player = Get<PlayerController>("Avatar");
		var text = Get<GUIText>("CountdownTimer");
		Assert.Equal("Tap To Start", text.text);
		// A tap during the first half second does not start the run.
		Run("hold 0.1");
		Assert.False(player.enabled);
		Assert.Equal(20, Get<SpriteRenderer>("Overlay").sortingOrder);
		Run("wait 0.5", "hold 0.02", "wait 0.02");
		Assert.True(player.enabled);
		Assert.Equal(0, Get<SpriteRenderer>("Overlay").sortingOrder);
		Assert.Equal("", text.text);
	}

	[Fact]
	public void FlightHoldsTheSpeedAndCountsTheDistance() {
		Fly();
		var distance = Get<GUIText>("Distance");
		var body = Get<Rigidbody2D>("Avatar");
		Assert.Equal("1 m", distance.text);
		// Over 2 s at an x velocity of 3, the expected distance grows by 6 m, from 1 m to 7 m.
		Run("wait 2");
		Assert.Equal("7 m", distance.text);
		Assert.Equal(3f, body.velocity.x);
		float y = body.transform.position.y;
		Run("hold 0.1");
		Assert.True(body.velocity.y > 0);
		Assert.True(body.transform.position.y > y);
	}

	[Fact]
	public void SixtyMetresSpeedTheGameUp() {
		Fly();
		Run("wait 19.4");
		Assert.Equal(1f, Time.timeScale);
		Run("wait 0.2");
		Assert.Equal(1.02f, Time.timeScale);
		Run("wait 3");
		Assert.Equal(1.02f, Time.timeScale);
		// Two rock hits end the run, and the tap afterwards goes back to Home, where BackToMain
		// has reset the time scale to 1.
		Run("hit Rock", "hit Rock", "wait 1.3", "hold 0.1");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void BackgroundScrollsOnlyWhileTheFlyerMovesRight() {
		ToRace();
		var background = Get<Renderer>("Background").material;
		Run("wait 0.5");
		Assert.Equal(0f, background.mainTextureOffset.x);
		Run("hold 0.02", "wait 0.1");
		float offset = background.mainTextureOffset.x;
		Run("wait 0.1");
		Assert.NotEqual(offset, background.mainTextureOffset.x);
		Run("hit Rock", "hit Rock", "wait 1.3");
		offset = background.mainTextureOffset.x;
		Run("wait 0.5");
		Assert.Equal(offset, background.mainTextureOffset.x);
	}

	[Fact]
	public void CreditsSlideLeftAndShowBack() {
		Start();
		Run("wait 3.5", "click 500 492", "wait 0.02");
		Assert.Contains(Engine.draws, d => d.StartsWith("button moret") && d.EndsWith("enabled=False"));
		Assert.True(Drawn("startt"));
		Run("click 500 331", "wait 0.3");
		Assert.False(Drawn("startt"));
		Assert.False(Drawn("backt"));
		// The slide from 0 to -20 takes 1 s with a sine ease: at 0.3 s, (1 − cos 0.3π) / 2 ≈
		// 0.206, and 0.206 × -20 ≈ -4.122; at 0.5 s it is halfway, -10.
		Assert.Equal(-4.122, CameraAt.x, 3);
		Run("wait 0.2");
		Assert.Equal(-10, CameraAt.x, 3);
		Run("wait 0.5");
		Assert.Equal(-20, CameraAt.x);
		Assert.True(Drawn("backt"));
	}

	[Fact]
	public void HelpSlidesRightAndShowsBack() {
		Start();
		Run("wait 3.5", "click 500 409", "wait 1");
		Assert.Equal(20, CameraAt.x);
		Assert.True(Drawn("backt"));
	}

	[Fact]
	public void BackSlidesHomeAndBringsTheMenuBack() {
		Start();
		// After help slides out, the click at 473 522 hits back, and the camera returns over the
		// next second.
		Run("wait 3.5", "click 500 331", "wait 1", "click 473 522", "wait 0.02");
		Assert.False(Drawn("backt"));
		Assert.False(Drawn("startt"));
		Run("wait 0.98");
		Assert.Equal(0, CameraAt.x);
		Assert.Equal(0.6f, CameraAt.y);
		Assert.True(Drawn("startt"));
	}

	[Fact]
	public void SecondRockEndsTheRun() {
		Fly();
		var player = Get<PlayerController>("Avatar");
		// The Overlay hit does not count toward the crash: after it and one Rock hit the flyer is
		// still alive, and a second Rock hit ends the run.
		Run("hit Overlay", "hit Rock");
		Assert.NotNull(GameObject.Find("smoke"));
		Assert.Contains("sound smallCrash", output.ToString());
		Assert.False(player.dead);
		Run("hit Rock");
		Assert.True(player.dead);
		Assert.Contains("sound crashSound", output.ToString());
		Assert.Contains("crash=True", Get<Animator>("Avatar").ToString());
		var body = Get<Rigidbody2D>("Avatar");
		Assert.Equal(1, body.gravityScale);
		Assert.True(Get<Collider2D>("Avatar").isTrigger);
		Assert.Equal(0.1f, Music.volume);
		Assert.Equal(0.1f, player.audioSource.volume);
		// The ad is shown within 0.6 s of the crash, and finish is set within 1.2 s.
		Run("wait 0.6");
		Assert.Contains("ad shown", output.ToString());
		Assert.False(GameManager.instance.finish);
		Run("wait 0.6");
		Assert.True(GameManager.instance.finish);
		Assert.True(Camera.main.GetComponent<BackToMain>().enabled);
		Assert.False(Get<GUIText>("Distance").enabled);
		Assert.Equal(0, body.velocity.x);
	}

	[Fact]
	public void MutedRunPlaysNoSound() {
		Fly("audio=no");
		Run("hit Rock", "hit Rock");
		Assert.True(Get<PlayerController>("Avatar").dead);
		// "sound " is the prefix PlayClipAtPoint prints, so none of it appears on a muted run.
		Assert.DoesNotContain("sound ", output.ToString());
	}

	[Fact]
	public void TapAfterTheCrashGoesBackToTheMenu() {
		Fly();
		Run("hit Rock", "hit Rock", "wait 1.3", "hold 0.1");
		Assert.Equal(new[] { "Home" }, Scenes);
		Assert.True(Drawn("startt"));
		Assert.True(Music.isPlaying);
	}

	[Fact]
	public void BadCommandsSaySoAndTheGameGoesOn() {
		Start();
		Run("jump", "wait soon", "click 1", "wait 3.5");
		// "jump" is unknown, "wait soon" has a NaN and "click 1" has too few numbers; each prints
		// one error and the game goes on to load Home.
		Assert.Equal(3, output.ToString().Split('\n').Count(l => l.StartsWith("unknown command or bad number")));
		Assert.Equal(new[] { "Splash", "Home" }, Scenes);
	}
}
