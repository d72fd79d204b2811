/*
 * Runs a character selection carousel. The index currentChar is changed by arrow buttons or swipes
 * and clamped to the list. Each frame, Animate eases the characters toward five markers around
 * that index. Each OnGUI pass stores the centred character's name in the static named field, which
 * the race scene reads. The central button starts async loading of "Main", after which yoyo hides
 * the controls and a progress bar follows async.progress.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SelectCharStyled : MonoBehaviour {

	public Transform[] charsPrefabs;
	public static Transform[] charsPrefabsAux = null;
	public Transform markerLeft2;
	public Transform markerLeft;
	public Transform markerMiddle;
	public Transform markerRight;
	public Transform markerRight2;
	public AudioClip clickSound;
	/// <summary>
	/// Static, so the chosen name is still readable after the next level loads.
	/// </summary>
	public static string named;

	private GameObject[] chars;
	/// <summary>
	/// Every change path clamps this to 0 through chars.Length-1 rather than wrapping; Start resets
	/// it to 0.
	/// </summary>
	public static int currentChar = 0;
	
	private float scrWidth;
	private float scrHeight;
	
	public static SelectCharStyled instance;
	public GameObject uiBG;
	public GameObject loadingOverlay;
	public GameObject elements;
	public Texture2D emptyProgressBar;
	public Texture2D fullProgressBar;
	public Texture2D newProgressBar;

	public Texture2D arrowLeft;
	public Texture2D arrowRight;

	public Texture copter1;
	public Texture copter2;
	public Texture copter3;

	public Texture current;
	
	public GUISkin myskin;
	private AsyncOperation async;
	/// <summary>
	/// Becomes true once loading starts, which stops OnGUI drawing the selection controls.
	/// </summary>
	public bool yoyo;
	
	private bool couldBeSwipe;
	private Vector2 startPos;
	private float swipeStartTime;
	private static Dictionary<string,int> bh;

	// Use this for initialization
	void Start () {
		currentChar = 0;
		instance = this;
		chars = new GameObject[charsPrefabs.Length];
		// This loop runs for as long as the component's coroutines run, polling touches each
		// frame.
		StartCoroutine(checkHorizontalSwipes());
		scrWidth = Screen.width;
		scrHeight = Screen.height;
		// The prefab transforms are used in place, not instantiated, and all start at markerRight2
		// so they slide in.
		for(int char_i = 0; char_i < charsPrefabs.Length; char_i++)
		{
			GameObject character = charsPrefabs[char_i].gameObject;
			character.transform.position = markerRight2.position;
			character.name = charsPrefabs[char_i].gameObject.name;
			chars[char_i] = character;
		}
	}
	
	private IEnumerator LoadALevel(string levelName){
		// The UI is rearranged only the first time, while loadingOverlay is still inactive.
		if(!loadingOverlay.activeSelf){
			if(elements.activeSelf){
				elements.SetActive(false);
			}
			uiBG.GetComponent<SpriteRenderer>().sortingOrder = 10;
			Camera.main.gameObject.GetComponent<AudioSource>().Stop();
			loadingOverlay.SetActive(true);
		}
		async = Application.LoadLevelAsync(levelName);
		yoyo = true;
		yield return async;
	}
	
	void OnGUI()
	{
		if (async != null) {
			GUI.DrawTexture(new Rect(scrWidth/2 - (scrWidth*0.175f), scrHeight*0.6f, scrWidth*0.35f, scrHeight*0.05f), emptyProgressBar);
			// With a screen 1000 wide at progress 0.5, the bar is 350 wide from x 325 and barLen
			// is 175, so newProgressBar covers x 500 to 675 over the full bar.
			float barLen = scrWidth*0.35f * async.progress;
			GUI.DrawTexture(new Rect(scrWidth/2 - (scrWidth*0.175f), scrHeight*0.6f, scrWidth*0.35f, scrHeight*0.05f), fullProgressBar);
			GUI.DrawTexture(new Rect(scrWidth/2 - (scrWidth*0.175f) + barLen, scrHeight*0.6f, (scrWidth*0.35f) - barLen, scrHeight*0.05f), newProgressBar);
		}
		if (!yoyo) {
			named = chars [currentChar].name;
			checkCurrent();
			Animate ();
			GUI.skin = myskin;
			if (GUI.Button (new Rect (scrWidth / 2f - (scrWidth * 0.17f), scrHeight * 0.75f, scrWidth * 0.35f, scrHeight * 0.15f), current)) {
				// The sound plays only when the "audio" preference is "yes", and a missing key
				// gives no sound.
				if(PlayerPrefs.GetString("audio").Equals("yes")){
					AudioSource.PlayClipAtPoint(clickSound, this.gameObject.transform.position);
				}
				StartCoroutine (LoadALevel ("Main"));
			}
			//Arrows
			GUI.backgroundColor = Color.clear;
			if (GUI.Button (new Rect (10, scrHeight/2 - (scrHeight *.05f), scrHeight * 0.1f, scrHeight*.1f), arrowLeft)) {
				if(PlayerPrefs.GetString("audio").Equals("yes")){
					AudioSource.PlayClipAtPoint(clickSound, this.gameObject.transform.position);
				}
				currentChar--;
				if(currentChar < 0){
					currentChar = 0;
				}
			}
			GUI.backgroundColor = Color.clear;
			if (GUI.Button (new Rect (scrWidth-(scrHeight * 0.1f)-10, scrHeight/2 - (scrHeight *.05f), scrHeight * 0.1f, scrHeight*.1f), arrowRight)) {
				if(PlayerPrefs.GetString("audio").Equals("yes")){
					AudioSource.PlayClipAtPoint(clickSound, this.gameObject.transform.position);
				}
				currentChar++;
				if(currentChar >= chars.Length){
					currentChar = chars.Length-1;
				}
			}
		}
	}

	/// <summary>
	/// Any name other than the three listed falls back to copter1.
	/// </summary>
	private void checkCurrent(){
		current = copter1;
		switch(named){
		case "Copter":
			current = copter1;
			break;
		case "Avatar":
			current = copter2;
			break;
		case "Eagle":
			current = copter3;
			break;
		}
	}
	/// <summary>
	/// Each call moves every character a Time.smoothDeltaTime fraction of its remaining distance
	/// toward its marker, so motion eases out. With currentChar 2, index 1 goes to markerLeft and 3
	/// to markerRight, 0 goes to markerLeft2 and 4 or more to markerRight2. Only the middle
	/// character gets display true.
	/// </summary>
	private void Animate(){
		int middleChar = currentChar;
		int leftChar = currentChar-1;
		int rightChar = currentChar+1;
		for(int char_i = 0; char_i < chars.Length; char_i++)
		{
			Transform char_t = chars[char_i].transform;
			if(char_i < leftChar)
			{
				char_t.position = Vector3.Lerp(char_t.position, markerLeft2.position, Time.smoothDeltaTime);
				char_t.gameObject.GetComponent<Animator>().SetBool("display", false);
			}
			else if(char_i > rightChar)
			{
				char_t.position = Vector3.Lerp(char_t.position, markerRight2.position, Time.smoothDeltaTime);
				char_t.gameObject.GetComponent<Animator>().SetBool("display", false);
			}
			else if(char_i == leftChar)
			{
				char_t.position = Vector3.Lerp(char_t.position, markerLeft.position, Time.smoothDeltaTime);
				char_t.gameObject.GetComponent<Animator>().SetBool("display", false);
			}
			else if(char_i == middleChar)
			{
				char_t.position = Vector3.Lerp(char_t.position, markerMiddle.position, Time.smoothDeltaTime);
				char_t.gameObject.GetComponent<Animator>().SetBool("display", true);
				named = char_t.gameObject.name;
			}
			else if(char_i == rightChar)
			{
				char_t.position = Vector3.Lerp(char_t.position, markerRight.position, Time.smoothDeltaTime);
				char_t.gameObject.GetComponent<Animator>().SetBool("display", false);
			}
			
		}
		
	}
	
	/// <summary>
	/// A touch counts as a swipe once it moves more than 1 pixel horizontally within 3 s of
	/// beginning without reporting Stationary. Clearing couldBeSwipe then limits it to one step per
	/// touch.
	/// </summary>
	private IEnumerator checkHorizontalSwipes()
	{
		
		while (true) {
			
			foreach (Touch touch in Input.touches) {
				
				switch (touch.phase) {
					
				case TouchPhase.Began:
					couldBeSwipe = true;
					startPos = touch.position;
					swipeStartTime = Time.time;
					break;
					
				case TouchPhase.Stationary:
					couldBeSwipe = false;
					break;
				}
				
				float swipeTime = Time.time - swipeStartTime;
				float swipeDist = Mathf.Abs(touch.position.x - startPos.x);
				
				if (couldBeSwipe && (swipeTime < 3) && (swipeDist > 1)) {
					couldBeSwipe = false;
					
					// Moving the finger right steps back to the previous character, like dragging
					// the carousel.
					if (Mathf.Sign (touch.position.x - startPos.x) == 1) {
						
						//we're going right
						currentChar--;
						if (currentChar < 0) {
							currentChar = 0;
						}
						
					} else {
						
						//we're going left
						currentChar++;
						if (currentChar >= chars.Length) {
							currentChar = chars.Length - 1;
						}
					}
				}
			}
			
			yield return null;
		}
	}
}
