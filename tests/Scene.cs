using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using UnityEngine;
using Xunit;

// The engine's state is static, as in Unity.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the main scene as the example joins it, on microphones that play tones.
static class Scene
{
	// Semitones above C6 (1046.5 Hz), half a second each; -1 is a rest.
	public static readonly int[] CMajor = { 0, 4, 7, 4, 0, 2, 4, 5, 7, 9, 7, 0 };
	public static readonly int[] AMinor = { 9, 0, 4, 9, 7, 9, 11, 0, 4, 2, 0, 11, 9 };
	public static StringWriter console;

	// Each melody is a microphone, "Mic 0", "Mic 1" and so on.
	public static GameObject[] Start(params int[][] melodies)
	{
		string folder = Path.Combine(Path.GetTempPath(), "PitchDetect.Tests");
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
		Directory.CreateDirectory(folder);
		for (int m = 0; m < melodies.Length; m++)
			using (WaveFileWriter writer = new WaveFileWriter(Path.Combine(folder, "Mic " + m + ".wav"), new WaveFormat(44100, 16, 1)))
				foreach (int semitone in melodies[m])
					for (int i = 0; i < 22050; i++)
						writer.WriteSample(semitone < 0 ? 0 : 0.5f * (float)Math.Sin(2 * Math.PI * 1046.5 * Math.Pow(2, semitone / 12.0) * i / 44100));
		UnityEngine.Microphone.folder = folder;
		console = new StringWriter();
		Console.SetOut(console);
		GameObject[] scene = Program.MainScene();
		Engine.Load(scene);
		return scene;
	}

	// Listens for so many seconds, stops, and waits out the countdown: what the screen then shows.
	public static List<string> Listen(float seconds)
	{
		Engine.Frame(tap: "ListenButton");
		Engine.Run(seconds);
		Engine.Frame(tap: "ListenButton");
		Engine.Run(12);
		return new List<string>(Engine.drawn);
	}
}
