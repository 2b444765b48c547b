/*
 * Dims the point light under lightBeam as the player nears this object on the XZ plane. When the
 * player is within 50 units, it makes the beam follow its target again, sets the light to
 * intensity 1, sends turnOffParticleSystemAndLightBeam and removes this component.
 */
using UnityEngine;

public class Level6_turnOffLight_StopLightBeam_script : MonoBehaviour {
	GameObject lightBeam;

	Light pointLight;

	float startDist;

	// Use this for initialization
	void Start () {
		lightBeam = GameObject.Find("lightBeam");
		pointLight = lightBeam.transform.GetChild(0).GetComponent<Light>();

		// startDist is the player's XZ distance at Start, so the light reaches full value 5 only
		// at that distance plus 50.
		startDist = Vector2.Distance(new Vector2(sceneData.playerPos.x, sceneData.playerPos.z), new Vector2(transform.position.x, transform.position.z));
	}
	
	// Update is called once per frame
	void Update () {

		setLightIntensity();
	}

	void setLightIntensity () {
		float dist = Vector2.Distance(new Vector2(sceneData.playerPos.x, sceneData.playerPos.z), new Vector2(transform.position.x, transform.position.z));

		float res = 0;
		// With startDist 150 and dist 125, the value 75 maps to 1 + 4 × 75/150 = 3; at dist 50 or
		// less the value clamps to 1.
		res = Map(1,5,0,startDist,dist-50);
		pointLight.intensity = res;

		if(dist < 50){
			lightBeam.GetComponent<moveLight_script>().followingTarget = true;
			moveLight_script.startIntensity = 1;
			pointLight.intensity = 1;
			lightBeam.SendMessage("turnOffParticleSystemAndLightBeam");
			Destroy(GetComponent<Level6_turnOffLight_StopLightBeam_script>());
		}
	}

	/// <summary>
	/// Linearly remaps value from [from2, to2] onto [from, to], clamping at both ends.
	/// </summary>
	float Map (float from, float to, float from2, float to2, float value){ 
        if(value <= from2){ 
            return from; 
        }else if(value >= to2){ 
            return to; 
        }else{ 
            return (to - from) * ((value - from2) / (to2 - from2)) + from; 
        } 
    }
}
