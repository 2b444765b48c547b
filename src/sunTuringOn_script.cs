/*
 * Sets the sun's intensity from the beam position that moveLight_script writes to sceneData,
 * measured on the XZ plane against the first and last Path waypoints. The sun is dark near either
 * end, at targetIntensity between them, and ramps across a 100-unit band before each level's
 * distance limit. Levels other than 1 to 5 leave both limits at 0, so any nonzero distance maps to
 * 1 and the sun stays at full intensity.
 */
using UnityEngine;

public class sunTuringOn_script : MonoBehaviour {
	
	private Light sun;
	
	private Vector3 startPos;
	private Vector3 endPos;
	private float targetIntensity;
	private float startDistanceLimit;
	private float endDistanceLimit;
	private GameObject lightBeam;
	void Start () {
		sun = GetComponent<Light>();
		lightBeam = GameObject.Find("lightBeam");
		
		Transform p = GameObject.Find("Path").transform;
		startPos = p.GetChild(0).position;
		endPos = p.GetChild(p.childCount-1).position;
	
		targetIntensity = 0.1f;
		sun.intensity = 0.0f;
		if (Application.loadedLevel == 1) {
			startDistanceLimit = 270.0f;
			endDistanceLimit = 270.0f;
		}
		if (Application.loadedLevel == 2) {
			startDistanceLimit = 200.0f;
			endDistanceLimit = 160.0f;
		}
		else if (Application.loadedLevel == 3) {
			startDistanceLimit = 180.0f;
			endDistanceLimit = 180.0f;
		}
		else if (Application.loadedLevel == 4) {
			startDistanceLimit = 675.0f;
			endDistanceLimit = 200.0f;
		}
		else if (Application.loadedLevel == 5) {
			startDistanceLimit = 350.0f;
			endDistanceLimit = 250.0f;
		}
	}
	
	void Update() {
		float startDist = xzDistance(startPos, sceneData.lightBeamPos);
		float endDist = xzDistance(sceneData.lightBeamPos, endPos);
		// With a limit of 200 and a distance of 150, (150-100)/100 gives 0.5, so the intensity is
		// 0.05.
		float startMap = Map(0.0f,1.0f,startDistanceLimit-100.0f,startDistanceLimit, startDist);
		float endMap = Map(0.0f,1.0f,endDistanceLimit-100.0f,endDistanceLimit, endDist);
		
		// The beam is at the start or the end, so the sun is dark. Both maps at 1 means the beam
		// is mid-path, so the sun is at full intensity.
		if (startMap == 0.0f && endMap == 1.0f) {
			sun.intensity = 0.0f;
			return;
		}
		else if (startMap == 1.0f && endMap == 0.0f) {
			sun.intensity = 0.0f;
			return;
		}
		else if (startMap == 1.0f && endMap == 1.0f) {
			sun.intensity = targetIntensity;
			return;
		}
		// When both maps are partial, the start ramp wins.
		if (startMap != 0.0f && startMap != 1.0f) {
			sun.intensity = startMap * targetIntensity;
		}
		else if (endMap != 0.0f && endMap != 1.0f) {
			sun.intensity = endMap * targetIntensity;
		}
		
	}
	
	/// <summary>
	/// Clamps below from2 and above to2 and maps linearly in between.
	/// </summary>
	float Map (float from, float to, float from2, float to2, float value){
        if(value <= from2) {
            return from;
        }else if(value >= to2) {
            return to;
        }else {
            return (to - from) * ((value - from2) / (to2 - from2)) + from;
        }
    }

	float xzDistance(Vector3 t1, Vector3 t2) {
				Vector2 temp1 = new Vector2(t1.x, t1.z);
				Vector2 temp2 = new Vector2(t2.x, t2.z);
				return Vector2.Distance(temp1, temp2);
	}
}
