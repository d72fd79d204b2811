/*
 * Runs the main menu through Unity's immediate-mode OnGUI. It offers a start button that loads the
 * "Select2" scene in the background with a progress bar, credits and help buttons that slide this
 * object sideways with iTween and then show a back button, a disabled "more" button, and a music
 * mute toggle. Awake restores the mute state from the "audio" PlayerPrefs key and OnDisable writes
 * it back, so the choice carries over between runs. The visible and guiOn flags, flipped by
 * one-second coroutines that match the tween time, decide which buttons OnGUI draws, and isLoading
 * hides all buttons once a load starts.
 */
using UnityEngine;
using System.Collections;

public class HomeMenu : MonoBehaviour {

	public AudioClip clickSound;
	public GUISkin myskin;
	public Texture startt;
	public Texture creditst;
	public Texture helpt;
	public Texture moret;
	public Texture backt;
	public Texture sound_on;
	public Texture sound_off;
	/// <summary>
	/// True while the credits or help panel is shown; it hides the main buttons.
	/// </summary>
	bool muted;
	bool visible;
	/// <summary>
	/// Becomes true one second after a credits or help tween starts, so the back button appears
	/// only once the slide has finished.
	/// </summary>
	bool guiOn;
	bool back;
	public GameObject uiBG;
	public GameObject loadingOverlay;
	public GameObject elements;

	public Texture2D emptyProgressBar;
	public Texture2D fullProgressBar;
	public Texture2D newProgressBar;

	/// <summary>
	/// Hides the menu elements, stops the music and shows the loading overlay only if the overlay
	/// is not already active. It then starts the background scene load whose progress OnGUI draws.
	/// </summary>
	IEnumerator LoadALevel(string levelName){
		if( !loadingOverlay.activeSelf ){
			if( elements.activeSelf ){
				elements.SetActive( false );
			}
			uiBG.GetComponent<SpriteRenderer>().sortingOrder = 10;
			Camera.main.GetComponent<AudioSource>().Stop();
			loadingOverlay.SetActive( true );
		}
		async = Application.LoadLevelAsync( levelName );
		// Setting isLoading stops OnGUI from drawing any menu buttons, so nothing can be pressed during
		// the load.
		isLoading = true;
		yield return async;
	}

	void Awake(){
		SplashScreen.Hide ();

		// A missing key counts as sound on and is stored as "yes" so that later runs find it.
		if( PlayerPrefs.HasKey( "audio" ) ){
			if( PlayerPrefs.GetString( "audio" ).Equals( "yes" ) ){
				muted = false;
				Camera.main.GetComponent<AudioSource>().mute = false;
				Camera.main.GetComponent<AudioSource>().Play();
			} else{
				muted = true;
				Camera.main.GetComponent<AudioSource>().mute = true;
			}
		} else {
			PlayerPrefs.SetString( "audio", "yes" );
			Camera.main.GetComponent<AudioSource>().Play();
			muted = false;
		}
	}

	AsyncOperation async;
	bool isLoading;

	float scrWidth;
	float scrHeight;
	float btnHeight;
	float btnWidth;
	void Start(){
		scrWidth = Screen.width;
		scrHeight = Screen.height;

		// Buttons are 30% of screen width and 14% of its height, so on a 1000x600 screen they are
		// 300x84.
		btnWidth = scrWidth * 0.3f;
		btnHeight = scrHeight * 0.14f;
	}

	void OnGUI(){
		if( async != null ){
			GUI.DrawTexture( new Rect( scrWidth / 2 - (scrWidth * 0.175f), scrHeight * 0.6f, scrWidth * 0.35f, scrHeight * 0.05f ), emptyProgressBar );
		
			float fillPercentage = (scrWidth * 0.35f) * async.progress;
			GUI.DrawTexture( new Rect( scrWidth / 2 - (scrWidth * 0.175f), scrHeight * 0.6f, scrWidth * 0.35f, scrHeight * 0.05f ), fullProgressBar );
			// newProgressBar covers the part not yet loaded. On a 1000-pixel-wide screen the bar
			// is 350 wide and starts at x 325. At progress 0.4, fillPercentage is 140, so the
			// cover starts at 465 and is 210 wide.
			GUI.DrawTexture( new Rect( scrWidth / 2 - (scrWidth * 0.175f ) + fillPercentage, scrHeight * 0.6f, (scrWidth * 0.35f) - fillPercentage, scrHeight * 0.05f ), newProgressBar );
		}

		if( !isLoading ){
			GUI.skin = myskin;
			if( !visible ){		
				if (GUI.Button (new Rect (((scrWidth / 2) - (btnWidth / 2)),scrHeight * 0.35f, btnWidth,btnHeight), startt)) {
					if( !muted ){
						AudioSource.PlayClipAtPoint( clickSound,gameObject.transform.position );
					}
					StartCoroutine( LoadALevel( "Select2" ) );
				}

				if (GUI.Button (new Rect (((scrWidth / 2) - (btnWidth / 2)),scrHeight * 0.4825f, btnWidth,btnHeight), creditst)) {
					if( !muted ){
						AudioSource.PlayClipAtPoint( clickSound,gameObject.transform.position );
					}
					visible = true;
					iTween.MoveTo (gameObject,iTween.Hash("x", -20, "time",1.0,"easetype","easeinoutsine"));
					StartCoroutine (guiSwitch ());
				}

				if (GUI.Button (new Rect (((scrWidth / 2) - (btnWidth / 2)),scrHeight * 0.6125f, btnWidth,btnHeight), helpt)) {
					if( !muted ){
						AudioSource.PlayClipAtPoint( clickSound,gameObject.transform.position );
					}
					visible = true;
					iTween.MoveTo (gameObject,iTween.Hash("x", 20, "time",1.0,"easetype","easeinoutsine"));
					StartCoroutine (guiSwitch ());
				}

				// The more button is drawn disabled, so pressing it does nothing.
				GUI.enabled = false;
				if (GUI.Button (new Rect (((scrWidth / 2) - (btnWidth / 2)),scrHeight * 0.75f, btnWidth,btnHeight), moret)) {
				}
				GUI.enabled = true;
				
				// A clear background leaves only the speaker texture visible on the mute button.
				GUI.backgroundColor = Color.clear;
				if (GUI.Button (new Rect (scrWidth - ((scrHeight * 0.15f)+10), 10f, scrHeight * 0.15f, scrHeight * 0.15f), (muted) ? sound_off : sound_on)) {
					// The click sounds only when sound is on before the toggle, so muting clicks
					// and unmuting is silent.
					if( !muted ){
						AudioSource.PlayClipAtPoint( clickSound,gameObject.transform.position );
					}
					muted = !muted;
					Camera.main.GetComponent<AudioSource>().mute = !Camera.main.GetComponent<AudioSource>().mute;
					// The music is stopped when muting and restarted when unmuting, keeping it in
					// step with the mute flag.
					if( Camera.main.GetComponent<AudioSource>().isPlaying ){
						Camera.main.GetComponent<AudioSource>().Stop();
					} else {
						Camera.main.GetComponent<AudioSource>().Play();
					}
				}
			}
			if (guiOn) {
				GUI.skin = myskin;
				if (GUI.Button (new Rect ((scrWidth / 2) - (scrWidth * 0.1765f), scrHeight * 0.8f, btnWidth, btnHeight), backt)) {
					if( !muted ){
						AudioSource.PlayClipAtPoint( clickSound,gameObject.transform.position );
					}
					// Back moves the object to x 0, y 0.6 and hides the back button at once;
					// backSwitch brings the main buttons back after the one-second tween.
					iTween.MoveTo (gameObject, iTween.Hash ("x", 0, "y", 0.6 , "time", 1.0, "easetype", "easeinoutsine"));
					guiOn = false;
					StartCoroutine (backSwitch ());
				}
			}
		}
	}
	IEnumerator guiSwitch () {
		yield return new WaitForSeconds (1);
		guiOn = true;
	}
	IEnumerator backSwitch () {
		yield return new WaitForSeconds (1);
		visible = false;
	}
	/// <summary>
	/// Saves the mute choice under the same "audio" key that Awake reads.
	/// </summary>
	void OnDisable(){
		if( muted ){
			PlayerPrefs.SetString("audio", "no");
		} else {
			PlayerPrefs.SetString("audio", "yes");
		}
		PlayerPrefs.Save();
	}
}
