/*
 * Scrolls this object's texture sideways, but only while the character chosen in
 * SelectCharStyled.named moves right faster than 0.1 units per second.
 */
using UnityEngine;

public class ScrollScript: MonoBehaviour {
	public float speed;
	
	Rigidbody2D charac;
	void Awake(){
		string choosed = SelectCharStyled.named;
		if(choosed.Equals("Copter")){
			charac = GameObject.Find ("Copter").GetComponent<Rigidbody2D> ();
		}else if(choosed.Equals("Avatar")){
			charac = GameObject.Find ("Avatar").GetComponent<Rigidbody2D> ();
		}
		else if(choosed.Equals("Eagle")){
			charac = GameObject.Find ("Eagle").GetComponent<Rigidbody2D> ();
		}
	}
	void Update () {
		if(charac.velocity.x > .1){
			// Taking modulo 1 keeps the offset between 0 and 1 for positive speed.
			GetComponent<Renderer>().material.mainTextureOffset = new Vector2(Time.time*speed%1, 0f);
		}
	}


}
