/*
 * Checks the splash's GUI scaling on a 1080 by 1920 screen and how Setup maps device readings to
 * screen orientation.
 */
using UnityEngine;
using Xunit;

public class ScreenTests
{
	[Fact]
	public void TheSplashDrawsItsBackgroundOnTheDesignAreaFittedToThePhone()
	{
		Engine.Load(Program.SplashScene());
		Engine.Frame();

		Assert.Equal(new[] { "[SplashBackground]" }, Engine.drawn);
		// 1080 / 1200 wide, and the 1620 high design area centred on 1920.
		Assert.Equal(0.9f, GUI.matrix.m00, 4);
		Assert.Equal(0.9f, GUI.matrix.m11, 4);
		Assert.Equal(150f, GUI.matrix.m13, 4);
	}

	[Fact]
	public void SetupFollowsTheDeviceIntoPortraitStatesOnly()
	{
		Engine.Load(Program.MainScene()[0]);
		DeviceOrientation[] readings = { DeviceOrientation.Portrait, DeviceOrientation.LandscapeLeft, DeviceOrientation.PortraitUpsideDown, DeviceOrientation.FaceUp };
		// A non-portrait reading leaves the last state: LandscapeLeft keeps Portrait, FaceUp keeps
		// PortraitUpsideDown.
		ScreenOrientation[] expected = { ScreenOrientation.Portrait, ScreenOrientation.Portrait, ScreenOrientation.PortraitUpsideDown, ScreenOrientation.PortraitUpsideDown };
		for (int i = 0; i < readings.Length; i++)
		{
			Input.deviceOrientation = readings[i];
			// Update runs only inside a frame, so the reading counts from here.
			Engine.Frame();
			Assert.Equal(expected[i], Screen.orientation);
		}
	}
}
