using UnityEngine;
using System.Collections;

public class SplashScreen : MonoBehaviour
{
	public string loadLevelName;
	private bool isLoading = false;
	public static SplashScreen me;
	
	void Awake()
	{
		Screen.fullScreen = true;
		me = this;
		
		Screen.fullScreen = false;
	}
	
	void Start()
	{
		float originalRatio = (float)Screen.width / (float)Screen.height;
		// Both ratios come from the same screen size, so the scale stays (1, 1, 1).
		float targetRatio = (float)Screen.width / (float)Screen.height;
		Vector3 scale = Vector3.one;
		if (Screen.width >= Screen.height) { // landscape mode or squared
			// scale the width according to the difference in ratios
			scale.x *= originalRatio / targetRatio;
		} else {                                     // portrait mode
			// scale the height according to the difference in ratios
			scale.y *= targetRatio / originalRatio;
		}
		transform.localScale = scale;
		
		StartCoroutine(SwitchScene());
	}
	
	IEnumerator SwitchScene()
	{
		yield return new WaitForSeconds(3.0f);
		if(!isLoading)
		{
			// The additive load keeps this splash alive until Hide destroys it.
			Application.LoadLevelAdditive(me.loadLevelName);
			isLoading = true;
		}
	}
	
	public static void Hide()
	{
		if(me != null)
		{
			Destroy(me.gameObject);
		}
	}
}
