// The host: plays the Unity player's part for the scripts in src/. It shows the splash scene for
// one frame, loads the main scene and then runs the commands read from standard input.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	// The main scene as the scripts expect it.
	public static GameObject[] MainScene()
	{
		GameObject setup = new GameObject("Setup");
		setup.AddComponent<Setup>();
		GameObject main = new GameObject("Main");
		main.AddComponent<AudioSource>();
		main.AddComponent<VungleWarpper>();
		PitchDetect pitchDetect = main.AddComponent<PitchDetect>();
		pitchDetect.guiSkin = new GUISkin();
		pitchDetect.display = main.AddComponent<GUIText>();
		return new[] { setup, main };
	}

	public static GameObject SplashScene()
	{
		GameObject splash = new GameObject("Splash");
		Splash script = splash.AddComponent<Splash>();
		script.guiSkin = new GUISkin();
		script.bg = new Texture2D(1200, 1800) { name = "SplashBackground" };
		return splash;
	}

	static void Main(string[] args)
	{
		Microphone.folder = args.Length > 0 ? args[0] : "stubs/microphones";
		Engine.Load(SplashScene());
		Engine.Frame();
		Console.WriteLine(string.Join(Environment.NewLine, Engine.drawn));

		GameObject[] scene = MainScene();
		Engine.Load(scene);
		GUIText display = scene[1].GetComponent<GUIText>();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			Console.WriteLine("== " + line);
			string[] words = line.Split(' ', 2);
			string argument = words.Length > 1 ? words[1] : "";
			if (words[0] == "tap")
				Engine.Frame(tap: argument);
			else if (words[0] == "key")
				Engine.Frame(key: argument);
			else if (words[0] == "wait")
				Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
			else if (words[0] == "tilt")
			{
				Input.deviceOrientation = Enum.Parse<DeviceOrientation>(argument);
				Engine.Frame();
			}
			else
			{
				Console.WriteLine("commands: tap NAME, key K, wait SECONDS, tilt ORIENTATION");
				continue;
			}
			Console.WriteLine(string.Join(Environment.NewLine, Engine.drawn));
			Console.WriteLine(display.text + "Screen.orientation: " + Screen.orientation);
		}
	}
}
