/*
 * Spawns gift bag prefabs at random free spots around centerPoint, one attempt every createTime
 * seconds, until limitNumber bags exist and only once the player's floor count reaches
 * minFloorCount. Update counts time, Create checks the cap and the unlock, GetPostion samples a
 * spot and Obstacle rejects spots that overlap colliders. Spawned bags are kept in a list;
 * RecycleAirdrop takes one out when it is handed back, and ReleaseAllAirdrop stops spawning and
 * destroys the rest. Start must run before the other members, because it creates the list they all
 * read.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class CreateGiftBag : MonoBehaviour
    {
        public GameObject mushRoom;
        public float mushRadius;
        public Transform centerPoint;
        public float minRadius;
        public float maxRadius;
        public float groundcheckHeight;
        public float horizonline;


        /// <summary>
        /// Seconds between spawn attempts while the list is below limitNumber.
        /// </summary>
        public float createTime = 60f;

        public int limitNumber = 3;
        
        [Header("Unlock condition")]
        public int minFloorCount;

        private float timer;


        /// <summary>
        /// Only ReleaseAllAirdrop changes this, and it only sets it to false, so spawning never
        /// restarts on the same component.
        /// </summary>
        private bool isCeateGif = true;
        private List<GiftBag> airdropInstance;


        // Use this for initialization
        void Start()
        {
            airdropInstance = new List<GiftBag>();
        }

        // Update is called once per frame
        void Update()
        {
            if (!isCeateGif)
            {
                return;
            }

            // While the list is full the timer does not advance, so once a bag is recycled the
            // count resumes from where it stopped rather than from zero.
            if (airdropInstance.Count >= limitNumber)
            {
                return;
            }

            timer += Time.deltaTime;
            if (timer >= createTime)
            {
                // The timer resets before Create runs, so an attempt that fails (floor too low, or
                // no free spot) still waits a full createTime before the next one.
                timer = 0;
                Create();
            }
        }

        void Create()
        {
            if (airdropInstance.Count >= limitNumber)
            {
                return;
            }

            if (PlayerCharacter.Instance.PlayerMsg.LevelState.FloorCount < minFloorCount)
            {
                return;
            }
            
            Vector3 position = GetPostion();
            // The zero vector is the failure signal from GetPostion, so nothing is spawned this
            // round.
            if (position == new Vector3(0, 0, 0))
            {
                return;
            }

            // Sampling and the obstacle test happen at groundcheckHeight; only the final spawn
            // point is moved to horizonline.
            position = new Vector3(position.x, horizonline, position.z);
            GameObject _giftInstance = GameObject.Instantiate(mushRoom, position, Quaternion.identity);
            _giftInstance.transform.SetParent(transform);
            // The owner is set before the bag joins the list, so the bag already knows its spawner
            // when it is tracked.
            _giftInstance.GetComponent<GiftBag>().SetOwner(this);

            GiftBag giftInstance = _giftInstance.GetComponent<GiftBag>();
            airdropInstance.Add(giftInstance);
        }

        /// <summary>
        /// Samples a square of half-width maxRadius around centerPoint, outside minRadius.
        /// </summary>
        Vector3 GetPostion()
        {
            int count = 0;

            float distanceFromCenter;
            Vector3 position;
            do
            {
                float i = Random.Range(-maxRadius, maxRadius);
                float j = Random.Range(-maxRadius, maxRadius);
                position = new Vector3(centerPoint.position.x + i, groundcheckHeight, centerPoint.position.z + j);
                // The distance also counts the vertical gap between centerPoint and
                // groundcheckHeight, so with centerPoint at y 0 and groundcheckHeight 5 every
                // sample is at least 5 away.
                distanceFromCenter = Vector3.Distance(centerPoint.position, position);

                count++;
                // At most ten samples are tested: the eleventh is counted, discarded, and the zero
                // vector is returned.
                if (count > 10)
                {
                    Debug.Log(count);
                    Debug.Log("protect");
                    return new Vector3(0, 0, 0);
                }

            } while (distanceFromCenter < minRadius || Obstacle(position));

            return position;
        }

        bool Obstacle(Vector3 position)
        {
            // Any collider within mushRadius of the sample blocks it, which keeps new bags away
            // from existing scenery and objects.
            if (Physics.CheckSphere(position, mushRadius))
            {
                return true;
            }
            return false;
        }

        public void RecycleAirdrop(GiftBag instance)
        {
            if (airdropInstance.Count == 0)
            {
                return;
            }
            // List.Remove returns false and leaves the list unchanged when the bag is not in it.
            airdropInstance.Remove(instance);
        }

        [ContextMenu("ReleaseAllAirdrop")]
        public void ReleaseAllAirdrop()
        {
            // Spawning is turned off even when there are no bags to destroy.
            isCeateGif = false;
            if (airdropInstance.Count == 0)
            {
                return;
            }
            foreach (var item in airdropInstance)
            {
                item.DestroyAirdrop();
            }
        }
    }
}
