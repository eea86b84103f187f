// Stand-in for the AdColony video ad network's SDK, which can't be had here: it never has a video.
using System;

public static class AdColony
{
	public static void Configure(string version, string appId, string zoneId)
	{
	}

	public static bool IsVideoAvailable()
	{
		return false;
	}

	public static void ShowVideoAd()
	{
		Console.WriteLine("AdColony.ShowVideoAd()");
	}
}
