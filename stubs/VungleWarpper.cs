// Stand-in for the Vungle video ad network's Unity component, which can't be had here: it never
// has a video.
using System;
using UnityEngine;

public class VungleWarpper : MonoBehaviour
{
	public void init(string appId)
	{
	}

	public bool isVideoAvailable()
	{
		return false;
	}

	public void displayAdvert()
	{
		Console.WriteLine("VungleWarpper.displayAdvert()");
	}
}
