using UnityEngine;

public class CameraRotation : MonoBehaviour {


	// Update is called once per frame
	void Update () {
		
		// Spins about its own up axis at 80 degrees per second, whatever the frame rate.
		transform.Rotate (Vector3.up, 80 * Time.deltaTime);


	}
}
