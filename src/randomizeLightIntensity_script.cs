/*
 * Flickers a light's range between 8 and 8 plus a span that a coroutine rerolls between 0.5 and 2
 * every 0.2 to 0.8 seconds.
 */
using UnityEngine;
using System.Collections;

public class randomizeLightIntensity_script : MonoBehaviour {
	
	private Light l;
	private float speed = 1.0f;
	private float range = 2.0f;
	void Start () {
	
		l = GetComponent<Light>();
		StartCoroutine(randomizeRange());
	}
	
	void FixedUpdate() {
		// With a span of 2 at time 3, PingPong gives 1, so the range is 9.
		l.range = 8 + Mathf.PingPong(Time.time*speed, range);
	}
	
	IEnumerator randomizeRange() {
		while (true == true) {
			range = Random.Range(0.5f, 2.0f);
			yield return new WaitForSeconds(Random.Range(0.2f,0.8f));
		}
	}
	
	
	IEnumerator randomizeSpeed() {
		while (true == true) {
			speed = Random.Range(0.5f, 2.5f);
			yield return new WaitForSeconds(Random.Range(0.1f,1.0f));
		}
	}
}
