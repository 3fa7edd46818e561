/*
 * When the left mouse button is released, casts a ray from the main camera against layer 12 only.
 * If the hit collider carries one of clickTags, Explosion damages every collider within bombRadius
 * on the layerMask field that carries an attackTag and has an IDamagable. It then spawns
 * specialEffects at the hit point and destroys them after two seconds.
 */
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class ClickExplosion : MonoBehaviour
    {
        public float bombRadius;
        public LayerMask layerMask;
        [Tag] public string[] clickTags;
        [Tag] public string[] attackTags;
        public GameObject specialEffects;
        public int deadNumber = 10;
        Collider[] enemys;

        void Start()
        {
            enemys = new Collider[deadNumber];
        }
        void Update()
        {
            if (Input.GetMouseButtonUp(0))
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // This local shadows the layerMask field, so the inspector mask only filters the
                // overlap in Explosion, not the click ray.
                int layerMask = 1 << 12;//道具层
                if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask) && Tag.CheckTag(hit.collider, clickTags))
                {
                    Explosion(hit.point);
                }
            }
        }

        void Explosion(Vector3 killPosition)
        {
            // OverlapSphere returns a new array each call, replacing the one sized by deadNumber
            // in Start.
            enemys = Physics.OverlapSphere(killPosition, bombRadius, layerMask);
            for (int i = 0; i < enemys.Length; i++)
            {
                if (Tag.CheckTag(enemys[i], attackTags))
                {
                    var idamagable = enemys[i].GetComponent<IDamagable>();
                    if (idamagable == null)
                    {
                        continue;
                    }
                    idamagable.OnDamage();
                }
            }
            Destroy(Instantiate(specialEffects, killPosition, Quaternion.identity), 2.0f);
            enemys = null;
        }
    }
}
