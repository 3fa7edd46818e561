/*
 * Spawns mushrooms around centerPoint on a timer, choosing for each spawn between a gold and a
 * normal prefab, and keeps at most limitNumber alive. Update accumulates time, Create checks the
 * cap and the floor-count unlock in CanCreate, GetPostion finds a spot free of colliders, and
 * GetCurrentPrefab rolls for gold. Each mushroom is given this spawner through SetOwner and
 * listed; RecycleMushroom removes it again, and ReleaseAllAirdrop stops spawning and destroys
 * every listed mushroom. Start creates the list, so it must run before any other member is used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class CreateMushRoom : MonoBehaviour
    {
        public GameObject goldMushroom;
        public GameObject normalMushroom;
        public float mushRadius;
        public Transform centerPoint;
        public float minRadius;
        public float maxRadius;
        public float horizonline;
        public float groundcheckHeight;
        [Header("More than this value,create GoldMushRoom")]
        public int selectMushroom = 70;

        public float createTime = 60f;

        public int limitNumber = 3;

        [Header("Unlock condition")]
        public int minFloorCount;

        /// <summary>
        /// Set to false only by ReleaseAllAirdrop; nothing shown turns it back on.
        /// </summary>
        private bool isCreate = true;
        List<MushRoom> mushroomInstance;
        private float timer;



        // Use this for initialization
        void Start()
        {
            mushroomInstance = new List<MushRoom>();
        }

        // Update is called once per frame
        void Update()
        {
            if (!isCreate)
            {
                return;
            }

            // When the cap is reached the timer is frozen, not reset, so the wait continues from
            // its old value after a mushroom is recycled.
            if (mushroomInstance.Count >= limitNumber)
            {
                return;
            }

            timer += Time.deltaTime;
            if (timer >= createTime)
            {
                // Resetting first means a failed attempt (locked or no free spot) still costs a
                // full createTime.
                timer = 0;
                Create();
            }
        }

        private void Create()
        {
            if (mushroomInstance.Count >= limitNumber)
            {
                return;
            }

            if (!CanCreate())
            {
                return;
            }

            Vector3 position = GetPostion();
            // GetPostion returns the zero vector when it gives up, and that skips this spawn.
            if (position == new Vector3(0, 0, 0))
            {
                return;
            }
            // The obstacle test used groundcheckHeight; the mushroom itself is placed at
            // horizonline.
            position = new Vector3(position.x, horizonline, position.z);
            GameObject instance = GameObject.Instantiate(GetCurrentPrefab(), position, Quaternion.identity);
            instance.transform.SetParent(transform);
            MushRoom mushroom = instance.GetComponent<MushRoom>();
            // The owner is set before the mushroom is listed, so it can be handed back to
            // RecycleMushroom at any time after.
            mushroom.SetOwner(this);
            mushroomInstance.Add(mushroom);
        }

        public void RecycleMushroom(MushRoom instance)
        {
            if (mushroomInstance.Count == 0)
            {
                return;
            }
            // A mushroom not in the list leaves it unchanged, since List.Remove just returns
            // false.
            mushroomInstance.Remove(instance);
        }

        

        GameObject GetCurrentPrefab()
        {
            // Integer Random.Range excludes its upper bound, so the roll is 0 to 99 and only 71 to
            // 99 beat 70: 29 of 100 rolls pick gold. At 99 or more gold is never picked; below 0
            // it always is.
            if (Random.Range(0, 100) > selectMushroom)
            {
                return goldMushroom;
            }

            return normalMushroom;
        }

        Vector3 GetPostion()
        {
            int count = 0;

            float distanceFromCenter;
            Vector3 position;
            do
            {
                // A point is rejected when it is closer than minRadius to centerPoint.
                float i = Random.Range(-maxRadius, maxRadius);
                float j = Random.Range(-maxRadius, maxRadius);
                position = new Vector3(centerPoint.position.x + i, groundcheckHeight, centerPoint.position.z + j);
                // The distance is three-dimensional, so the height gap between centerPoint and
                // groundcheckHeight adds to it.
                distanceFromCenter = Vector3.Distance(centerPoint.position, position);

                count++;
                // The eleventh sample is discarded unchecked, so at most ten candidates are tested
                // before giving up.
                if (count > 10)
                {
                    Debug.Log(count);
                    Debug.Log("protect");
                    return new Vector3(0, 0, 0);
                }

            } while (distanceFromCenter < minRadius || Obstacle(position));

            return position;
        }

        bool CanCreate()
        {

            // Unlock rule: the player's floor count must be at least minFloorCount; equal counts
            // pass.
            if (PlayerCharacter.Instance.PlayerMsg.LevelState.FloorCount < minFloorCount)
            {
                return false;
            }

            return true;
        }

        bool Obstacle(Vector3 position)
        {
            if (Physics.CheckSphere(position, mushRadius))
            {
                return true;
            }
            return false;
        }

        [ContextMenu("ReleaseAllMushroom")]
        public void ReleaseAllAirdrop()
        {
            // Spawning stops even if there is nothing to destroy.
            isCreate = false;
            if (mushroomInstance.Count == 0)
            {
                return;
            }
            foreach (var item in mushroomInstance)
            {
                item.DestroyMushroom();
            }
        }

       
    }
}
