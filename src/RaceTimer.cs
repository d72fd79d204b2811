/*
 * Activates whichever character SelectCharStyled.named picked, hides the other two, and holds the
 * race behind a "Tap To Start" prompt. Awake finds the objects and raises the overlay. Start sizes
 * the text and starts Countdown, which shows the prompt and starts DelayCountdownFade. After half
 * a second that coroutine sets AskForStart, which Update polls for Fire1 before enabling the
 * character's PlayerController.
 */
using UnityEngine;
using System.Collections;

public class RaceTimer : MonoBehaviour {

	/// <summary>
	/// While true, Update lowers the text alpha by 1.5 per second, so from full alpha it clears in
	/// about 0.67 s and then the flag and text are switched off.
	/// </summary>
	public bool countdownShowing;
	
	/// <summary>
	/// Holds the selected character, which may be the avatar or eagle; Update enables its
	/// PlayerController on start.
	/// </summary>
	private GameObject currentCopter;
	private GameObject overlay;
	private int countdownTimer = 3;
	private float myTime;
	private GUIText countdownText;
	public static RaceTimer instance;
	/// <summary>
	/// Only DelayCountdownFade sets this, so Fire1 is ignored for the first half second after the
	/// prompt appears.
	/// </summary>
	private bool AskForStart;

	private void Awake(){
		// The exact strings are matched; any other value leaves currentCopter null.
		string choosed = SelectCharStyled.named;
		if(choosed.Equals("Copter")){
			currentCopter = GameObject.Find("Copter");
			if(!currentCopter.activeSelf){
				currentCopter.SetActive(true);
			}
			GameObject avatar = GameObject.Find("Avatar");
			if(avatar.activeSelf){
				avatar.SetActive(false);
			}
			GameObject eagle = GameObject.Find("Eagle");
			if(eagle.activeSelf){
				eagle.SetActive(false);
			}
		}else if(choosed.Equals("Avatar")){
			currentCopter = GameObject.Find("Avatar");
			if(!currentCopter.activeSelf){
				currentCopter.SetActive(true);
			}
			GameObject copter = GameObject.Find("Copter");
			if(copter.activeSelf){
				copter.SetActive(false);
			}
			GameObject eagle = GameObject.Find("Eagle");
			if(eagle.activeSelf){
				eagle.SetActive(false);
			}
		}else if(choosed.Equals("Eagle")){
			currentCopter = GameObject.Find("Eagle");
			if(!currentCopter.activeSelf){
				currentCopter.SetActive(true);
			}
			GameObject copter = GameObject.Find("Copter");
			if(copter.activeSelf){
				copter.SetActive(false);
			}
			GameObject avatar = GameObject.Find("Avatar");
			if(avatar.activeSelf){
				avatar.SetActive(false);
			}
		}
		instance = this;
		countdownText = GameObject.Find ("CountdownTimer").GetComponent<GUIText> ();
		countdownText.enabled = true;
		overlay = GameObject.Find ("Overlay");
		// Order 20 keeps the overlay above the scene until Fire1 drops it back to 0.
		overlay.GetComponent<SpriteRenderer> ().sortingOrder = 20;
		AskForStart = false;
	}
	
	// Use this for initialization
	void Start () {
		// Font size is 12.5% of screen height, e.g. 1080 px gives 135.
		countdownText.fontSize = (int)(Screen.height * 0.125f);
		StartCountdown();
	}

	void Update(){
		if (countdownShowing) {
			var auxCol = countdownText.material.color;
			var auxA = auxCol.a - (Time.deltaTime*1.5f);
			countdownText.material.color = new Color (auxCol.r, auxCol.g, auxCol.b, auxA);
			if(auxA <= 0){
				countdownShowing = false;
				countdownText.enabled = false;
			}
		}
		if(AskForStart){
			// GetButton stays true on every frame the button is held, and AskForStart is never
			// cleared, so this block repeats each such frame.
			if(Input.GetButton("Fire1")){
				overlay.GetComponent<SpriteRenderer>().sortingOrder = 0;
				countdownText.text = "";
				currentCopter.GetComponent<PlayerController>().enabled = true;
			}
		}
	}

	public void StartCountdown(){
		StartCoroutine (Countdown (countdownTimer));
	}
	
	private IEnumerator Countdown(int seconds) {
		// The prompt text is set only after the current frame has finished rendering.
		yield return new WaitForEndOfFrame();
		countdownText.text = "Tap To Start";
		StartCoroutine(DelayCountdownFade());
	}

	private IEnumerator DelayCountdownFade() {
		yield return new WaitForSeconds(0.5f);
		AskForStart = true;
	}

	/// <summary>
	/// Each call waits 0.5 s and starts the next iteration, so 1 leads to 2 and then 3, where the
	/// chain stops after about 1.5 s.
	/// </summary>
	private IEnumerator DelayEndStats(int iteration) {
		yield return new WaitForSeconds(0.5f);
		if (iteration == 1) {
			StartCoroutine (DelayEndStats (2));
		}else if(iteration == 2){
			StartCoroutine (DelayEndStats (3));
		}
	}
}
