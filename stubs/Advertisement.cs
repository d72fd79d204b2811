// Stand-in for the ad service: not the real thing. It shows no ad, only says one was asked for.
using System;

namespace UnityEngine.Advertisements {

public static class Advertisement {
	public static void Show() => Console.WriteLine("ad shown");
}

}
