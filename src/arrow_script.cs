/*
 * Flies an arrow under physics and leaves a random particle trail. On impact it plays the shared
 * shatter and impact effects, picks a hit sound, and can retarget the camera and light beam. Any
 * collision starts a fade that destroys the arrow, and leaving view destroys it sooner.
 */
using UnityEngine;

public class arrow_script : MonoBehaviour {

	public float speed;
	Rigidbody rb;
	GameObject camera;	
	GameObject lightBeam;
	ParticleSystem shatter;
	AudioSource audioSource;
	public AudioClip[] sounds;
	bool fade=false;
	Renderer r;
	GameObject swordImpact;
	Renderer swordImpactRenderer;
	GameObject swordImpact2;
	Renderer swordImpact2Renderer;
	bool animImpact=false;
	public GameObject traceParticle;
	
	// Use this for initialization
	void Start () {
		// A speed of zero in the inspector falls back to the player's arrowSpeed.
		if (speed==0){
			speed = GameObject.Find("Player").GetComponent<player_move_script>().arrowSpeed;
		} 
		rb = GetComponent<Rigidbody>();
		// Launched along local -Z; FixedUpdate then turns the arrow to face its velocity.
		rb.AddRelativeForce(Vector3.back*speed*200);
		gameObject.name = "arrow";
		shatter = GameObject.Find("swordShatter").GetComponent<ParticleSystem>();
		camera = GameObject.Find("Main Camera");
		lightBeam = GameObject.Find("lightBeam");
		audioSource = GetComponent<AudioSource>();
		r=GetComponent<Renderer>();
		swordImpact = GameObject.Find("swordImpact");
		swordImpactRenderer=swordImpact.GetComponent<Renderer>();
		swordImpact2 = GameObject.Find("swordImpact2");
		swordImpact2Renderer=swordImpact2.GetComponent<Renderer>();
	}
	
	void Update(){
		if (!fade){
			int flip = Random.Range(0,2);
			int flipAngle=0;
			if (flip==0) flipAngle=45;
			// Spawns two trail particles per frame, scattered up to 2 units along forward, both
			// rotated 0 or 45 degrees about Z together.
			for(int n=0;n<2;n++){
				Vector3 pos = transform.position + transform.forward * Random.Range(-2f,2f);
				Instantiate(traceParticle,pos,Quaternion.Euler(0,0,flipAngle));
			}
		}
	}
	
	void FixedUpdate () {
		if (rb.velocity != Vector3.zero){
			transform.rotation = Quaternion.LookRotation(rb.velocity);
		}
		
		
		if (fade){
			// Alpha drops 0.01 per step, so from 1 the arrow is destroyed after about 96 steps.
			Color c = r.material.GetColor("_TintColor");
			c.a-=0.01f;
			r.material.SetColor("_TintColor",c);
			if (c.a<0.05f){
				Destroy(GetComponent<Collider>());
				Destroy(gameObject);
			}
		}
		
		if(animImpact){
			swordImpact.transform.localScale*=1.015f;
			swordImpact2.transform.localScale*=1.015f;
			Color c = swordImpactRenderer.material.GetColor("_TintColor");
			// Alpha drops 0.15 per step, so the rings grow for about 7 steps before the animation
			// stops.
			c.a-=0.15f;
			swordImpactRenderer.material.SetColor("_TintColor",c);
			swordImpact2Renderer.material.SetColor("_TintColor",c);
			if (c.a<0){
				animImpact=false;
			}
		}
	}
	
	void OnCollisionEnter(Collision c){
		// Hits on layer 9 skip the impact effects but still start the fade.
		if (c.gameObject.layer!=9){
			shatter.transform.position=transform.position;
			// The impact objects are found by name in the scene, so each new hit resets their
			// position, scale and alpha.
			swordImpact.transform.position=transform.position;
			swordImpactRenderer.material.SetColor("_TintColor",new Color(1,1,1,1));
			swordImpact2Renderer.material.SetColor("_TintColor",new Color(1,1,1,1));
			swordImpact.transform.localScale = new Vector3(2,2,2);
			swordImpact2.transform.localScale = new Vector3(1,1,1);
			animImpact=true;
			shatter.Play();
			GetComponent<Collider>().enabled=false;
			rb.isKinematic = true;
			// Range excludes its upper bound, so this picks one of clips 0 to 3.
			audioSource.clip=sounds[Random.Range(0,4)];
			audioSource.Play();
			if (c.gameObject.tag == "cameraTargettable"){
				if (!lightBeam.GetComponent<moveLight_script>().followingTarget){
					lightBeam.GetComponent<moveLight_script>().followingTarget = true;
				}
				camera.GetComponent<cameraFollow_script>().target = c.transform;
				lightBeam.GetComponent<moveLight_script>().goToTransform(c.transform);
			}
		}
		fade=true;
	}
	
	void OnBecameInvisible() {
	    Destroy(gameObject);
	}
}
