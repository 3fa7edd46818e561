/*
 * Projectile that deactivates itself delayTime seconds after each enable. It also deactivates at
 * once when it touches an Enemy-tagged collider, which it damages first, or a Floor-tagged one.
 */
using Dravetix.IdleZombie;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float delayTime;
    private void OnEnable()
    {

        Invoke("HideBullet", delayTime);
    }

    private void HideBullet()
    {
        gameObject.SetActive(false);
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Enemy"))
        {
            // Expects every Enemy-tagged collider to carry an IDamagable component.
            other.transform.GetComponent<IDamagable>().OnDamage();
            CancelInvoke("HideBullet");
            HideBullet();
        }
        else if (other.gameObject.CompareTag("Floor"))
        {
            CancelInvoke("HideBullet");
            HideBullet();
        }
    }
}
