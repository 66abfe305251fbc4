using UnityEngine;

public class loadingrotater : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Turns about 100 degrees per second around z; % 360 only matters for very long frames.
		transform.Rotate (Vector3.forward * (Time.deltaTime * 100 % 360));
	}
}
