/*
 * Drives the player in a side-scrolling run. Each physics step holds horizontal velocity at
 * forwardMovementSpeed, pushes upward while Fire1 is held, and turns the distance travelled into
 * the static score shown in metres. At score milestones it raises Time.timeScale slightly. The
 * first hit on an object tagged "Rock" only shows smoke; a second hit kills the player, dims the
 * audio, shows an ad through GameManager and sets its finish flag.
 */
using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour {

	public AudioClip smallCrash;
	public AudioClip crashSound;
	public AudioSource audioSource;

	public float upwardForce = 45f;
	public float forwardMovementSpeed = 3f;
	private bool grounded;
	private Animator animator;
	[HideInInspector]
	public bool dead;
	public static int score = 1;
	private int deathCount;
	private Vector3 startPosition;
	public GUIText distance;
	int threshold = 60;
	bool canSpeedUp= true;
	Rigidbody2D myRigidbody;
	public static PlayerController instance;
	public GameObject smoke;
	public GameObject overlay;
	void Awake(){
		instance = this;
		distance.fontSize = (int)(Screen.height * 0.1);
	}
	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();
		startPosition = transform.position;
		myRigidbody = GetComponent<Rigidbody2D> ();
		if( smoke.activeSelf ){
			smoke.SetActive(false);
		}
	}
	
	void FixedUpdate () {
		// The score starts at 1 and adds whole units of horizontal distance, so 59.6 units from
		// the start gives 61.
		score = 1 + Mathf.RoundToInt( Mathf.Abs(transform.position.x - startPosition.x) );
		distance.text = score.ToString () + " m";
		bool fire = Input.GetButton ("Fire1");
		fire &= !dead;
		if (fire) {
			myRigidbody.AddForce( new Vector2( 0f, upwardForce ) );
		}

		if( !dead ){
			Vector2 velocity = myRigidbody.velocity;
			velocity.x = forwardMovementSpeed;
			myRigidbody.velocity = velocity;
		}

		// A speed-up fires when the score is a multiple of threshold, and threshold then triples
		// (60, 180, 540). canSpeedUp blocks repeats until speedUp's wait ends.
		int remainder = score % threshold;
		if( remainder == 0 &&  canSpeedUp){
			threshold += threshold * 2;
			canSpeedUp = false;
			StartCoroutine( speedUp() );
		}
	}

	IEnumerator speedUp(){
		// Each speed-up adds 0.02 to the global time scale, which speeds up every scaled timer in
		// the scene.
		Time.timeScale += 0.02f;
		yield return new WaitForSeconds(2);
		canSpeedUp = true;
	}

	void OnCollisionEnter2D(Collision2D collider){
		if( collider.gameObject.CompareTag("Rock") && !dead ){
			deathCount++;
			StartCoroutine( "Kill" );
		}
	}

	IEnumerator Kill(){
		if (!dead) {
			// The first rock hit only plays the small crash and shows smoke; any later hit runs
			// the death sequence.
			if( deathCount == 1 ){
				if( !GameManager.instance.muted ){
					AudioSource.PlayClipAtPoint( smallCrash, transform.position, 1f );
				}
				smoke.SetActive( true );
			} else if( deathCount > 1 ){
				Camera.main.GetComponent<AudioSource>().volume = 0.1f;
				audioSource.volume = .1f;
				if( !GameManager.instance.muted ){
					AudioSource.PlayClipAtPoint( crashSound, transform.position, 0.5f );
				}
				dead = true;
				animator.SetBool ("crash", true);
				myRigidbody.gravityScale = 1;
				// Turning every collider into a trigger lets the body fall through rocks under
				// gravity instead of colliding again.
				Collider2D[] coll = gameObject.GetComponents<Collider2D>();
				foreach(Collider2D col in coll){
					col.isTrigger = true;
				}
				yield return new WaitForSeconds( 0.6f );
				GameManager.instance.showAd();

				yield return new WaitForSeconds(0.6f);
				GameManager.instance.finish = true;
				if( !Camera.main.GetComponent<BackToMain>().enabled ){
					Camera.main.GetComponent<BackToMain>().enabled = true;
				}
				distance.enabled = false;
				// Horizontal speed is zeroed because FixedUpdate stops setting it once the player
				// is dead, which leaves only the fall.
				Vector2 velocity = new Vector2( 0f, myRigidbody.velocity.y );
				myRigidbody.velocity = velocity;
			}
		}
		yield return new WaitForSeconds( 1f );
	}
}
