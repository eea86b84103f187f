using UnityEngine;

public class Setup : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Only portrait states are followed; landscape, face-up or unknown readings leave the
		// current orientation unchanged.
		if (Input.deviceOrientation == DeviceOrientation.Portrait) {
			Screen.orientation = ScreenOrientation.Portrait;
		}
		if( Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown ) {
			Screen.orientation = ScreenOrientation.PortraitUpsideDown;
		}
	}
}
