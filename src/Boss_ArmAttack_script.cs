/*
 * Deals damage to the player once when this arm collider touches them, naming an ancestor six
 * levels up as the hit origin, then ignores further touches for 0.7 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boss_ArmAttack_script : MonoBehaviour
{
    Collider collider;
    private bool attackFlag;
    private Transform parent;

    void Start()
    {
        collider = GetComponent<Collider>();
        parent = transform.parent.parent.parent.parent.parent.parent;
    }

    
    void Update()
    {
     

    }

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.name == "Player" && !attackFlag)
        {
            // The player takes -10 and -20. attackFlag stays set until resetAttackFlag clears it,
            // so one swing lands only once.
            coll.gameObject.GetComponent<player_move_script>().setHealth(-10, -20, parent.transform.position);
            attackFlag = true;
            StartCoroutine(resetAttackFlag());
        }
    }

    IEnumerator resetAttackFlag()
    {
        yield return new WaitForSeconds(0.7f);
        attackFlag = false;
    }
}
