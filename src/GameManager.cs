using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Race scene state read by PlayerController: the sound choice, the end of the run and the ad.
/// </summary>
public class GameManager : MonoBehaviour {

	public static GameManager instance;
	public bool muted;
	public bool finish;

	void Awake(){
		instance = this;
		// Same rule as HomeMenu: any stored value other than "yes" counts as muted.
		muted = PlayerPrefs.HasKey( "audio" ) && !PlayerPrefs.GetString( "audio" ).Equals( "yes" );
	}

	public void showAd(){
		Advertisement.Show();
	}
}
