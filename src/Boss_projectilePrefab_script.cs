/*
 * Moves one boss projectile. Each time it is enabled or restarted, it returns to local height 6
 * and slides along its facing with decaying speed. It then sinks to height 1 while fading its tint
 * alpha. Touching the Player deals -5 and -10, with a 0.7 second cooldown.
 * Boss_script.shootProjectiles activates these objects for the first volley and calls
 * restartCoroutine on later volleys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boss_projectilePrefab_script : MonoBehaviour
{
    Renderer renderer;
    private bool attackFlag;
    private IEnumerator coroutine;

    void Start()
    {
        renderer = GetComponent<Renderer>();
    }

    private void OnEnable()
    {
        // Enabling during the first 20 frames moves nothing, so the scene's startup activation
        // does not launch a volley.
        if (Time.frameCount > 20)
        {
            transform.localPosition = new Vector3(0, 6, 0);
            coroutine = moveForward();
            StartCoroutine(coroutine);
        }
    }


    void FixedUpdate()
    {
      
    }

    public void restartCoroutine()
    {
        transform.localPosition = new Vector3(0, 6, 0);
        // Any running flight is stopped first, so two coroutines never move the same transform at
        // once.
        if(coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        
        // The previous flight faded the alpha, so the tint is reset to opaque black before flying
        // again.
        renderer.material.SetColor("_TintColor", Color.black);
        coroutine = moveForward();
        StartCoroutine(coroutine);
    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.name == "Player" && !attackFlag)
        {
            // The projectile's own position is passed as the hit origin.
            coll.gameObject.GetComponent<player_move_script>().setHealth(-5, -10, transform.position);
            attackFlag = true;
            StartCoroutine(resetAttackFlag());
        }
    }

    IEnumerator resetAttackFlag()
    {
        yield return new WaitForSeconds(0.7f);
        attackFlag = false;
    }

    IEnumerator moveForward()
    {

        transform.position = new Vector3(transform.position.x, 6.0f, transform.position.z);
        Vector3 targetPos = transform.position + transform.forward * 3;
        float speed = 2f;

        // Speed starts at 2 and drops 0.05 per frame until it is no longer above 0.1. That takes
        // roughly 38 frames and covers about 41 units along the forward axis.
        while (speed > 0.1f)
        {
            transform.position = transform.position + transform.forward * speed;
            if(speed > 0.1)
            {
                speed -= 0.05f;
            }else
            {
                speed = 0;
            }
          
            yield return null;
        }

        speed = 0;

        // Sinks 0.1 per frame, so falling from height 6 takes 50 frames, fading from opaque black.
        renderer.material.SetColor("_TintColor", Color.black);
        while (transform.position.y > 1)
        {

            Color c = renderer.material.GetColor("_TintColor");
            // The alpha drops 0.1 per frame, so it reaches zero within about 10 of the 50 sinking
            // frames.
            c.a -= 0.1f;
            renderer.material.SetColor("_TintColor", c);

            transform.position = transform.position + Vector3.down * 0.1f;
            yield return null;
        }

        // The 0.1 steps can stop slightly below 1, so the height is snapped to exactly 1.
        transform.position = new Vector3(transform.position.x, 1.0f, transform.position.z);

        yield break;
    }


    IEnumerator moveForwardByStep()
    {
        int step = 8;
        int offSet = 5;
        Vector3 nextPos = new Vector3(transform.position.x, 6.0f, transform.position.z) + transform.forward * offSet;
        transform.position = new Vector3(nextPos.x, 1.0f, nextPos.z);

        while (step > 0)
        {

            while (transform.position.y < nextPos.y - 0.2f)
            {
                
                transform.position = Vector3.Lerp(transform.position, nextPos, 25 * Time.deltaTime);
                yield return null;
            }
            step--;
            nextPos = new Vector3(transform.position.x, 6.0f, transform.position.z) + transform.forward * offSet;
            transform.position = new Vector3(nextPos.x, 1.0f, nextPos.z);
            yield return null;
            }

        transform.position = nextPos;
        nextPos = new Vector3(nextPos.x, 1, nextPos.z);


        while (transform.position.y > nextPos.y)
        {

            Color c = renderer.material.GetColor("_TintColor");
            c.a -= 0.1f;
            renderer.material.SetColor("_TintColor", c);
            transform.position = Vector3.MoveTowards(transform.position, nextPos, 1f * Time.deltaTime);

            yield return null;
        }
        transform.position = new Vector3(nextPos.x, 1 , nextPos.z);

        yield break;
    }
}
