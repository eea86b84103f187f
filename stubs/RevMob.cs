// Stand-in for the RevMob ad network's SDK, which can't be had here: each ad shown is written to
// the console.
using System;
using System.Collections.Generic;

public class RevMob
{
	public static RevMob Start(Dictionary<string, string> appIds)
	{
		return new RevMob();
	}

	public void OpenAdLink()
	{
		Console.WriteLine("RevMob.OpenAdLink()");
	}

	public void ShowFullscreen()
	{
		Console.WriteLine("RevMob.ShowFullscreen()");
	}
}
