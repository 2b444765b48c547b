/*
 * Plays clips on the attached AudioSource, either by index or at random from fixed index ranges.
 */
using UnityEngine;

public class playSoundInAnim_script : MonoBehaviour {

	public AudioClip[] sounds;
	AudioSource audioSource;
	// Use this for initialization
	void Start () {
		audioSource =GetComponent<AudioSource>();
	}
	
	void playSound(int index){
		audioSource.clip = sounds[index];
		audioSource.Play();
	}
	
	void playRandomSound(){
		// Integer Range excludes the upper bound, so picks are 2 to 4, 8 to 16 and 19 to 21, and
		// sounds needs at least 22 clips.
		int rand = Random.Range(2,5);
		audioSource.clip = sounds[rand];
		audioSource.Play();
	}

	void swooshSound(){
		int rand = Random.Range(8,17);
		audioSource.clip = sounds[rand];
		audioSource.Play();
	}
	
	void playDashSound(){
		int rand = Random.Range(19,22);
		audioSource.clip = sounds[rand];
		audioSource.Play();
	}
}
