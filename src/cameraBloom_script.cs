using UnityEngine;

/// <summary>
/// Holds the main camera's bloom intensity for the flashes the scripts send as setIntensity. The image effect
/// that would draw it is rendering, not written here.
/// </summary>
public class cameraBloom_script : MonoBehaviour {
	public float restingIntensity = 0;
	public float intensity;

	void Update () {
		// Eases back 0.025 a frame, as cameraFollow_script's quake does.
		if (intensity > restingIntensity + 0.01f) {
			intensity -= 0.025f;
		}
		else {
			intensity = restingIntensity;
		}
	}

	void setIntensity (float f) {
		intensity = f;
	}
}
