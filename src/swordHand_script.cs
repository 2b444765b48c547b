/*
 * Handles sword hits. Each trigger contact finds a hit point, moves the shatter particles and two
 * impact quads there, restarts their grow-and-fade in Update and plays a random sound. Hits on
 * layers 13, 14 or 23 that are not tagged destroyable also play a player event. If such a hit is
 * tagged cameraTargettable, the beam follows it and the camera targets it.
 */
using UnityEngine;

public class swordHand_script : MonoBehaviour {
	ParticleSystem shatter;

	GameObject player;
	GameObject camera;
	GameObject lightBeam;

	AudioSource audioSource;

	public AudioClip[] sounds;

	GameObject swordImpact;
	Renderer swordImpactRenderer;

	GameObject swordImpact2;
	Renderer swordImpact2Renderer;

	/// <summary>
	/// Starts true, so the quads also fade out over the first frames after loading.
	/// </summary>
	bool animImpact = true;

	// Use this for initialization
	void Start () {
		shatter = GameObject.Find("swordShatter").GetComponent<ParticleSystem>();
	
		player = GameObject.Find("Player");
		camera = GameObject.Find("Main Camera");
		lightBeam = GameObject.Find("lightBeam");

		audioSource = GetComponent<AudioSource>();

		swordImpact = GameObject.Find("swordImpact");
		swordImpactRenderer = swordImpact.GetComponent<Renderer>();

		swordImpact2 = GameObject.Find("swordImpact2");
		swordImpact2Renderer = swordImpact2.GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if(animImpact){
			swordImpact.transform.localScale *= 1.015f;
			swordImpact2.transform.localScale *= 1.015f ;

			Color tempAlpha = swordImpactRenderer.material.GetColor("_TintColor");
      		// From alpha 1, the fade passes zero after about 11 frames while both quads grow 1.5%
      		// a frame.
      		tempAlpha.a -= 0.1f;

      		swordImpactRenderer.material.SetColor("_TintColor", tempAlpha);
      		swordImpact2Renderer.material.SetColor("_TintColor", tempAlpha);

      		if(tempAlpha.a < 0){
      			animImpact = false;
      		}
		}
	}

	void OnTriggerEnter (Collider c) {
		RaycastHit hit;
		// The first cast goes along world +Z from the player, masked to the struck object's layer,
		// for up to 10 units. If it misses, the second goes from the player toward the collider.
		bool b = Physics.Raycast(player.transform.position,Vector3.forward, out hit, 10,1 << c.gameObject.layer);

		if(!b){
			b = Physics.Raycast(player.transform.position,c.transform.position - player.transform.position, out hit, 10, 1 << c.gameObject.layer);
		}

		// If both casts miss, the sword's own place stands for the hit.
		if(!b){
			hit.point = transform.position;
		}
		shatter.transform.position = hit.point;
		swordImpact.transform.position = hit.point;
		swordImpactRenderer.material.SetColor("_TintColor", new Color(1,1,1,1));
		swordImpact2Renderer.material.SetColor("_TintColor", new Color(1,1,1,1));
		swordImpact.transform.localScale = new Vector3(2f,2f,2f);
		swordImpact2.transform.localScale = new Vector3(1f,1f,1f);

		Vector3 tempPos = shatter.transform.position; 
		

		animImpact = true;
		shatter.Play();

		int i = c.gameObject.layer;

		// The layer decides the socle case; the destroyable tag then excludes some of those
		// objects.
		bool isSocle = i == 23 | i == 14 | i == 13;

		// Random.Range with ints excludes 4, so sounds needs at least four clips.
		audioSource.clip = sounds[Random.Range(0,4)];
		audioSource.Play();

		if(isSocle && c.gameObject.tag != "destroyable"){//hit socle
			player.GetComponent<player_move_script>().playEventAnim(4,-10);

			if(c.gameObject.tag == "cameraTargettable"){
				
				if(!lightBeam.GetComponent<moveLight_script>().followingTarget){
					lightBeam.GetComponent<moveLight_script>().followingTarget = true;
				}
				
				camera.GetComponent<cameraFollow_script>().target = c.transform;

				// The beam gets the target both by a direct call and by a setCurrentTarget
				// message.
				lightBeam.GetComponent<moveLight_script>().goToTransform(c.transform);
				lightBeam.SendMessage("setCurrentTarget", c.transform);
			}
		}
	}
}
