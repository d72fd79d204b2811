using UnityEngine;

/// <summary>
/// On the race camera, disabled until PlayerController enables it after the crash. A new tap then
/// goes back to the menu scene, at normal speed again after the race's speed-ups.
/// </summary>
public class BackToMain : MonoBehaviour {

	void Update(){
		if( Input.GetButtonDown( "Fire1" ) ){
			Time.timeScale = 1;
			Application.LoadLevel( "Home" );
		}
	}
}
