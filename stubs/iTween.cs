// Stand-in for the iTween tweening plug-in: not the real thing. Only Hash and MoveTo, with the "x",
// "y" and "time" keys and the sine ease in and out that HomeMenu asks for.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	Vector3 from, to;
	float start, time;

	public static Hashtable Hash(params object[] args) {
		var hash = new Hashtable();
		for (int i = 0; i < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) {
		var tween = target.AddComponent<iTween>();
		tween.from = tween.to = target.transform.position;
		if (args.ContainsKey("x")) tween.to.x = Convert.ToSingle(args["x"]);
		if (args.ContainsKey("y")) tween.to.y = Convert.ToSingle(args["y"]);
		tween.time = Convert.ToSingle(args["time"]);
		tween.start = Time.time;
	}

	void Update() {
		// The same margin as the engine's waits, so the tween ends on the frame its time is up.
		float done = (Time.time - start) / time;
		if (done + 1e-4f < 1) {
			transform.position = Vector3.Lerp(from, to, (1 - (float)Math.Cos(done * Math.PI)) / 2);
		} else {
			transform.position = to;
			Destroy(this);
		}
	}
}
