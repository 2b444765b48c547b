/*
 * Copies the player's pose onto this object. Start picks twelve player bones by fixed child
 * indices under the player's first child. updateBones, run at Start and each FixedUpdate, copies
 * the player's rotation and each bone's local rotation and position onto the matching entry of
 * bones.
 */
using UnityEngine;

public class ghost_script : MonoBehaviour {
	Transform player;

	public Renderer[] renderers;
	public Transform[] bones = new Transform[12];
	public Transform[] playerBones = new Transform[12];

	// Use this for initialization
	void Start () {
		player = GameObject.Find("Player").transform;

		// These indices must match the player's hierarchy; GetChild throws on an index that is out
		// of range.
		playerBones[0] = player.GetChild(0).transform;
		playerBones[1] = playerBones[0].GetChild(0);
		playerBones[2] = playerBones[1].GetChild(0);

		playerBones[3] = playerBones[0].GetChild(1);
		playerBones[4] = playerBones[3].GetChild(0);

		playerBones[5] = playerBones[0].GetChild(2);

		playerBones[6] = playerBones[5].GetChild(1);
		playerBones[7] = playerBones[6].GetChild(2);

		playerBones[8] = playerBones[6].GetChild(5);
		playerBones[9] = playerBones[8].GetChild(0);

		playerBones[10] = playerBones[6].GetChild(6);
		playerBones[11] = playerBones[10].GetChild(0);

		updateBones();
	}

	void FixedUpdate(){
		updateBones();
	}

	void updateBones(){
		transform.rotation = player.rotation;

		// bones must hold no more entries than the twelve playerBones.
		for (int i = 0; i < bones.Length; i++)
		{
			bones[i].transform.localRotation = playerBones[i].transform.localRotation;
			bones[i].transform.localPosition = playerBones[i].transform.localPosition;
		}
	}
}
