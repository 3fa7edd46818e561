/*
 * Once started, spawns survivor prefabs on a timer up to a limit and sends each one toward a
 * shared stair position. While fewer instances exist than limitNumber, Update adds frame time and
 * spawns one survivor each time creatTime elapses. Prefabs and spawn points are drawn at random
 * without replacement from working lists that refill from the inspector arrays once empty, so
 * every entry is used once before any repeats. Context menu actions copy child positions into
 * createPosition or StairPosition and place marker objects for preview.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

namespace Dravetix.IdleZombie
{
    public class CreateSurvival : MonoBehaviour
    {
        public bool startCreate;
        public Vector3 StairPosition;
        public GameObject[] survivalPrefabs;
        public int limitNumber;
        public float creatTime;
        public Vector3[] createPosition;
       
        private List<Vector3> runtimePositions;
        private List<GameObject> runtimePrefabs;
        private int currentNumber;
        private float time;
        /// <summary>
        /// Holds every spawned Survival component. The list only grows, so its count is the total
        /// number of spawns checked against limitNumber.
        /// </summary>
        private List<Survival> survivalInstances;

        void Start()
        {
            survivalInstances=new List<Survival>();
        }

        void Update()
        {
            if (!startCreate)
                return;


            if (CanCreate())
            {
                // The timer only advances while under the limit, so a partial interval is kept
                // until spawning is allowed again.
                time += Time.deltaTime;

                if (time >= creatTime)
                {
                    time = 0;
                    CreateSurvial();
                }
            }
            
        }

        /// <summary>
        /// Sets the spawn cap and turns spawning on. A cap at or below the current instance count
        /// spawns nothing more.
        /// </summary>
        public void StartMission(int number)
        {
            limitNumber = number;
            startCreate = true;
        }

        public bool CanCreate()
        {
            if (survivalInstances.Count < limitNumber)
            {
                return true;
            }

            return false;
        }
        public GameObject GetCurrentPrefab()
        {
            if (runtimePrefabs == null)
            {
                runtimePrefabs = new List<GameObject>();
            }

            if (runtimePrefabs.Count == 0)
            {
                runtimePrefabs.AddRange(survivalPrefabs);
            }

            // For example, with three prefabs, three calls return each prefab once in random
            // order, and the fourth call refills the list. If survivalPrefabs is empty, Range(0,0)
            // returns 0 and indexing the empty list throws.
            int index = UnityEngine.Random.Range(0, runtimePrefabs.Count);
            GameObject clone = runtimePrefabs[index];
            runtimePrefabs.RemoveAt(index);
            return clone;
        }

        private Vector3 RandomPosition()
        {
            if (runtimePositions == null)
            {
                runtimePositions = new List<Vector3>();
            }

            if (runtimePositions.Count == 0)
            {
                runtimePositions.AddRange(createPosition);
            }

            int index = Random.Range(0, runtimePositions.Count);
            Vector3 clone = runtimePositions[index];
            runtimePositions.RemoveAt(index);
            return clone;
        }

        private void CreateSurvial()
        {
            var survival = GetCurrentPrefab();
            var position = RandomPosition();
            var go = Instantiate(survival, position, Quaternion.identity);
            go.gameObject.name = "survival";
            go.transform.SetParent(transform);
            Survival s = go.transform.GetComponent<Survival>();
            survivalInstances.Add(s);
            // The target is assigned after Instantiate returns. Survival reads it in its own
            // Start, which Unity runs later, before that object's first Update.
            s.target = StairPosition;
        }
        [ContextMenu("SaveCreatPosition")]
        private void SaveCreatPosition()
        {
            createPosition=new Vector3[transform.childCount];

            int i = 0;
            foreach (var v in transform)
            {
                createPosition[i] = (((Transform)v).position);
                i++;
            }

        }
        [ContextMenu("PreviewCreatePosition")]
        private void PreviewCreatePosition()
        {
            foreach (var pos in createPosition)
            {
                GameObject temp=new GameObject("createPosition");
                temp.transform.SetParent(transform);
                temp.transform.position = pos;
            }

        }

        [ContextMenu("SaveStairPosition")]
        private void SaveStairPosition()
        {
            
            // Each child overwrites the value, so the last child's position is the one kept.
            foreach (var v in transform)
            {
                StairPosition=(((Transform)v).position);
            }

        }

        [ContextMenu("PreviewStairPosition")]
        private void PreviewStairPosition()
        {
                GameObject temp=new GameObject("createPosition");
                temp.transform.SetParent(transform);
                temp.transform.position = StairPosition;
        }
    }
}
