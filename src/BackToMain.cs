using UnityEngine;

/// <summary>
/// On the race camera, disabled until PlayerController enables it after the crash. A new tap then
/// goes back to the menu scene.
/// </summary>
public class BackToMain : MonoBehaviour {

	void Update(){
		if( Input.GetButtonDown( "Fire1" ) ){
			Application.LoadLevel( "Home" );
		}
	}
}
