/*
 * Keeps this muzzle's collider off while disabled and turns it on 0.5 seconds after each enable.
 * SetOwner only stores the minigun reference, and Enemy contacts are detected but not acted on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MuzzleController : MonoBehaviour
{
    public float delayAttackTime;
    
    public Collider collider;

    private MiniGunController owner;
    
    private void OnEnable()
    {
        StartCoroutine(Attack());
    }

    public void SetOwner(MiniGunController owner)
    {
        this.owner = owner;
    }
    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Enemy"))
        {
           
        }
    }

    IEnumerator Attack()
    {
        // Each enable restarts the 0.5 s delay, in scaled time.
        yield return new WaitForSeconds(0.5f);
        collider.enabled = true;
    }
    
    private void OnDisable()
    {
        collider.enabled = false;
    }
}
