/*
 * Letterboxes the camera once at start so the rendered area keeps a 16:10 shape, centred, with
 * bars top and bottom or left and right.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class LetterBoxing : MonoBehaviour {
	private const float KEEP_ASPECT = 16.0f / 10.0f;
	
	void Start () {
		// Screen aspect over target aspect; e.g. 1920x1080 gives 1.778/1.6 ≈ 1.11, so the else
		// branch sets width 0.9 and x 0.05.
		float scaleheight = ((float)Screen.width / (float)Screen.height) / KEEP_ASPECT;
		Camera camera = GetComponent<Camera>();
		
		if(scaleheight < 1.0f) {
			Rect rect = camera.rect;
			
			rect.width = 1.0f;
			rect.height = scaleheight;
			rect.x = 0;
			rect.y = (1.0f - scaleheight) / 2.0f;
			
			camera.rect = rect;
		} else {
			float scalewidth = 1.0f / scaleheight;
			Rect rect = camera.rect;
			
			rect.width = scalewidth;
			rect.height = 1.0f;
			rect.x = (1.0f - scalewidth) / 2.0f;
			rect.y = 0;
			
			camera.rect = rect;
		}
	}
}
