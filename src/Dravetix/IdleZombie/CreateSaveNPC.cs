/*
 * Spawns one NPC character per item id at the first preset position inside the main camera's view,
 * plus a clone of every zombie prefab set to follow it. Update runs CreateNPC once whenever the
 * create flag is set, then clears the flag. Each zombie clone targets the new character through
 * FollowNPC and joins the list of that character's NPCController, which is enabled. Two editor
 * context menu actions turn createPos into child objects and back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

namespace Dravetix.IdleZombie
{
    public class CreateSaveNPC : MonoBehaviour
    {
        private Camera mainCamera;
        private Vector3 targetPos;
        public Transform centerPoint;
        public List<GameObject> zombies = new List<GameObject>();
        
        public bool create;
        public Vector3[] createPos;

        /// <summary>
        /// Maps each id already spawned to its character entity, so CreateNPC returns early for any
        /// id found here.
        /// </summary>
        private Dictionary<string, CharacterEntity> cacheNPCDictionary = new Dictionary<string, CharacterEntity>();

        void Start()
        {
            targetPos = new Vector3(0, 0, 0);

            mainCamera = Camera.main;
        }

        void Update()
        {
            if (create)
            {
                CreateNPC();
                create = false;
            }
        }

        public void CreateNPC(string itemID= "Catherine")
        {
            if (cacheNPCDictionary.ContainsKey(itemID))
                return;

            // CanCreate writes the first visible preset into targetPos. If none is visible nothing
            // spawns, and because Update has already cleared create, there is no retry.
            if (!CanCreate(out targetPos))
                return;

            // Rejects a spawn point equal to the origin, which is also the value CanCreate writes
            // when it fails.
            if (targetPos == new Vector3(0, 0, 0))
            {
                Debug.Log("Create NPCGroup failed");
                return;
            }

            var models = CharacterEntityController.Instance.CreateCharacterEntity(itemID, targetPos, true);
            for (int i = 0; i < zombies.Count; i++)
            {
                var clone = Instantiate(zombies[i], targetPos, Quaternion.identity);
                clone.transform.SetParent(transform);
                clone.GetComponent<FollowNPC>().target = models.transform;

                var npcController = models.GetComponent<NPCController>();
                npcController.enabled = true;
                npcController.zombies.Add(clone.transform);
            }

            cacheNPCDictionary.Add(itemID, models);
        }

        private bool CanCreate(out Vector3 position)
        {
            for (int i = 0; i < createPos.Length; i++)
            {
                if (IsPointInFrustum(createPos[i]))
                {
                    position = createPos[i];
                    return true;
                }
            }

            position = new Vector3(0, 0, 0);
            return false;
        }

        Plane[] GetFrustumPlanes()
        {
            return GeometryUtility.CalculateFrustumPlanes(mainCamera);
        }

        /// <summary>
        /// A point counts as inside only when it lies on the positive side of all six frustum
        /// planes, so any single plane returning false rejects it.
        /// </summary>
        public bool IsPointInFrustum(Vector3 point)
        {
            Plane[] planes = GetFrustumPlanes();
            int count = planes.Length;

            for (int i = 0; i < count; ++i)
            {
                if (!planes[i].GetSide(point))
                {
                    return false;
                }
            }

            return true;
        }
        [ContextMenu("PreviewCreatePosition")]
        private void PreviewCreatePosition()
        {
            foreach (var pos in createPos)
            {
                GameObject temp = new GameObject("CreatePosition");
                temp.transform.SetParent(transform);
                temp.transform.position = pos;
            }
        }
        [ContextMenu("SaveCreatePosition")]
        private void SaveCreatePosition()
        {
            // Rebuilds createPos from the world positions of every child in sibling order,
            // replacing the previous array.
            createPos=new Vector3[transform.childCount];

            int i = 0;
            foreach (var v in transform)
            {
                createPos[i] = (((Transform)v).position);
                i++;
            }

        }

    }
}
