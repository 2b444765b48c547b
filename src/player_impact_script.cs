/*
 * playImpact, run at Start or by message, resets the scale to 1 and the alpha to 0.2. Update then
 * widens X and Z by 4% and lowers the alpha by 0.005 each frame, stopping after about 41 frames.
 */
using UnityEngine;

public class player_impact_script : MonoBehaviour {
	Renderer r;

	bool play = false;

	// Use this for initialization
	void Start () {
		r = GetComponent<Renderer>();

		playImpact();
	}
	
	// Update is called once per frame
	void Update () {
		if(play){
			Vector3 temp = transform.localScale;

			temp.x *= 1.04f;
			temp.z *= 1.04f;

			transform.localScale = temp;

			Color tempAlpha = r.material.GetColor("_TintColor");

         tempAlpha.a -= 0.005f;

         r.material.SetColor("_TintColor", tempAlpha);

         if(tempAlpha.a < 0){
         	play = false;
         }
		}
	}

	void playImpact () {
		play = true;
		resetImpact();
	}

	void resetImpact () {
		transform.localScale = new Vector3(1f,1f,1f); 
		// r is null when the message arrives before Start; then only the scale is reset.
		if(r != null){
			Color tempAlpha = r.material.GetColor("_TintColor");
      		tempAlpha.a = 0.2f;

      		r.material.SetColor("_TintColor", tempAlpha);
		}
	}
}
