/*
 * Draws a background texture stretched across the whole virtual canvas on every GUI pass, using
 * the shared scaling matrix and the assigned skin.
 */
using UnityEngine;

public class Splash : MonoBehaviour {
	public GUISkin guiSkin;
	public Texture2D bg;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI() {
		Vector2 virtualScreen = ScreenUtility.VirtualScreen;
		// The matrix must be set before drawing so that rects are read in virtual 1200x1800 units.
		GUI.matrix = ScreenUtility.Matrix;
		GUI.skin = guiSkin;
		
		GUIStyle helpStyle = guiSkin.GetStyle("HelpText");
		GUIStyle buttonStyle = guiSkin.GetStyle("ReturnButton");
		
		GUI.DrawTexture(new Rect(0, 0, virtualScreen.x, virtualScreen.y), bg);
		GUILayout.BeginArea(new Rect(0, 0, virtualScreen.x, virtualScreen.y));
		GUILayout.EndArea();
	}
}
