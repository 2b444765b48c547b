/*
 * Scrolls the main and bump textures along v by 0.01 per frame and wraps the offset back to 0 once
 * it passes -1.
 */
using UnityEngine;

public class cascade_script : MonoBehaviour
{
	Renderer r;
	float offSet;
	
	void Start () {
		r = GetComponent<Renderer> ();
	}
	
	// Update is called once per frame
	void Update () {
			r.material.SetTextureOffset("_MainTex", new Vector2(0, offSet));
			r.material.SetTextureOffset("_BumpMap", new Vector2(0, offSet));
			
			offSet -= .01f;
			if (offSet < -1)
			offSet = 0;
	}
}
