/*
 * Builds a GUI matrix that scales a 1200 by 1800 virtual canvas uniformly to the screen width and
 * centres it vertically.
 */
using UnityEngine;

public class ScreenUtility {
	public static readonly Vector2 VirtualScreen = new Vector2(1200, 1800);
	public static readonly float width  = Screen.width / VirtualScreen.x;
	public static readonly float height = width;
	
	public static Matrix4x4 Matrix {
		get {
			// On a 600x1200 screen the scale is 0.5 and the offset is (1200 - 900) / 2 = 150.
			return Matrix4x4.TRS (new Vector3(0, (Screen.height - (Screen.width * 1.5f))/2, 1), 
			                      Quaternion.identity, new Vector3(width, height, 1));
		}
	}
}
