/*
 * Each test builds the main scene through Scene.Start on microphones that play generated tones,
 * drives it by tapping controls, pressing keys and running frames, then checks the console text
 * and the last frame's drawn lines.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class ListeningTests
{
	public static TheoryData<int[], string> Melodies = new TheoryData<int[], string> { { Scene.CMajor, "C Major" }, { Scene.AMinor, "A Minor" } };

	[Theory]
	[MemberData(nameof(Melodies))]
	public void AMelodyOverFiveSecondsGetsAFullscreenAdACountdownAndThenItsKey(int[] melody, string key)
	{
		Scene.Start(melody);
		Engine.Frame(tap: "ListenButton");
		// At 30 frames a second, six seconds is 180 frames between the two taps.
		Engine.Run(6);
		Engine.Frame(tap: "ListenButton");

		// The banner shown at start, and again when listening starts.
		Assert.Equal(2, Regex.Matches(Scene.console.ToString(), @"\.ShowAds\(\)").Count);
		Assert.Contains("RevMob.ShowFullscreen()", Scene.console.ToString());
		Assert.Contains(Engine.drawn, line => line.StartsWith("Analysis will take 17 sec."));
		Engine.Run(12);
		// Below the mic and help buttons: the four best keys, each with its correlation.
		Assert.Equal(key, Engine.drawn[3]);
		// i takes 3, 5, 7 and 9, so drawn[3] to drawn[10] hold four pairs of key and correlation.
		for (int i = 3; i < 11; i += 2)
		{
			Assert.Matches(@"^[A-G]#? (Major|Minor)$", Engine.drawn[i]);
			Assert.Matches(@"^Correlation: \d+%$", Engine.drawn[i + 1]);
		}
	}

	[Fact]
	public void ASilentRecordingIsTooQuiet()
	{
		// Four rests at half a second each make two seconds of zeros, which covers the whole
		// two-second listen.
		Scene.Start(new[] { -1, -1, -1, -1 });

		Assert.Contains("AUDIO SAMPLE WAS TOO QUIET\nPLEASE TRY AGAIN", Scene.Listen(2));
		Assert.DoesNotContain(Engine.drawn, line => line.StartsWith("Correlation"));
	}

	[Fact]
	public void TheDebugKeysRecordStopAndPlayBackWhatTheReadoutNames()
	{
		GameObject[] scene = Scene.Start(new[] { 9, 9, 9, 9, 9, 9 });
		GUIText display = scene[1].GetComponent<GUIText>();
		Engine.Frame(key: "r");
		Engine.Run(1);
		Engine.Frame(key: "r");
		Engine.Run(1);
		// The recording ended after a second, so its playback has gone quiet.
		Assert.Contains("Pitch: 0 Hz", display.text);

		Engine.Frame(key: "p");
		Engine.Run(0.5f);
		Assert.Contains("Note: A", display.text);
		// Semitone 9 above C6 is 1046.5 × 2^(9/12) ≈ 1760 Hz, so the range allows about 20 Hz
		// either way.
		float pitch = float.Parse(Regex.Match(display.text, @"Pitch: (\d+) Hz").Groups[1].Value);
		Assert.InRange(pitch, 1740, 1780);
	}
}
