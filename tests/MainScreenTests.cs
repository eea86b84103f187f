/*
 * Runs the main scene on tone microphones through Scene.Start and checks each main-screen tap by
 * the lines the GUI adds to Engine.drawn and the console text Scene captures.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MainScreenTests
{
	[Fact]
	public void ThePickerListsEveryMicrophoneAndTheNextRecordingHearsTheOneTapped()
	{
		// Two melodies make two devices, Mic 0 playing CMajor and Mic 1 AMinor.
		Scene.Start(Scene.CMajor, Scene.AMinor);
		Engine.Frame(tap: "MicButton");
		Engine.Frame(tap: "ListenButton");

		Assert.Contains("Mic 0", Engine.drawn);
		Assert.Contains("Mic 1", Engine.drawn);
		// A toggle with no text is drawn as its style name; it stays off, so the tap had no effect
		// while the picker was open.
		Assert.Contains("[ListenButton] (off)", Engine.drawn);
		Engine.Frame(tap: "Mic 1");
		Engine.Frame();
		Assert.DoesNotContain("Mic 0", Engine.drawn);
		Assert.Equal("A Minor", Scene.Listen(4)[3]);
	}

	[Fact]
	public void HelpShowsTheTroubleshootingTextUntilReturnToMenu()
	{
		Scene.Start(Scene.CMajor);
		Engine.Frame(tap: "HelpButton");
		Engine.Frame(tap: "ListenButton");

		Assert.Contains(Engine.drawn, line => line.StartsWith("TROUBLESHOOTING\n"));
		Assert.Contains("[ListenButton] (off)", Engine.drawn);
		Engine.Frame(tap: "RETURN TO MENU");
		Engine.Frame(tap: "ListenButton");
		Assert.DoesNotContain(Engine.drawn, line => line.StartsWith("TROUBLESHOOTING"));
		Assert.Contains("[ListenButton] (on)", Engine.drawn);
	}

	[Fact]
	public void AProfileIsARadioButtonThatStopsListeningHidesResultsAndScoresTheNext()
	{
		Scene.Start(Scene.CMajor);
		string[] aardenEssen = Scene.Listen(4).Where(line => line.StartsWith("Correlation")).ToArray();
		Engine.Frame(tap: "Simple");
		Engine.Frame();

		Assert.DoesNotContain(Engine.drawn, line => line.StartsWith("Correlation"));
		// Only text toggles are kept, so the untitled ListenButton drops out; exactly one profile
		// may be on.
		Assert.Equal(new[] { "Aarden-Essen (off)", "Bellman-Budge (off)", "Simple (on)", "Temperley-Kotska-Payne (off)", "Krumhansl-Kessler (off)" },
			Engine.drawn.Where(line => line.EndsWith(")") && !line.StartsWith("[")));
		Engine.Frame(tap: "ListenButton");
		Engine.Frame(tap: "Krumhansl-Kessler");
		Engine.Frame();
		// Tapping a profile while listening is expected to end listening.
		Assert.DoesNotContain("LISTENING...", Engine.drawn);
		Assert.Contains("[ListenButton] (off)", Engine.drawn);
		Assert.NotEqual(aardenEssen, Scene.Listen(4).Where(line => line.StartsWith("Correlation")));
		// Playtomic's metrics reach the captured console, not a server.
		Assert.Contains("LevelCounterMetric(DetectionProfiles, _KrumhanslKessler)", Scene.console.ToString());
	}

	[Fact]
	public void MoreFreeAppsOpensTheAdLinkAndRateThisTheStorePage()
	{
		Scene.Start(Scene.CMajor);
		Engine.Frame(tap: "MORE FREE APPS");
		Engine.Frame(tap: "RATE THIS!");

		Assert.Contains("RevMob.OpenAdLink()", Scene.console.ToString());
		Assert.Contains("Application.OpenURL(market://details?id=", Scene.console.ToString());
	}
}
