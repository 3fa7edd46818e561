/*
 * Builds the two walk routes through a door and drives the door animation. Awake turns pathPoints
 * into an outward route and a reversed inward route that ends on the door's floor cell, flagging
 * one point on each route. CharacterEntity walks these routes and calls OpenDelayClose on reaching
 * a flagged point. GoOut and GoIn keep count of survivors outside.
 */
using Dravetix.LocalServer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class Door : MonoBehaviour
    {
        public FloorEntity floorEntity;
        public float openDuration = 2.0f;
        public bool onStair;
        /// <summary>
        /// In outward order; every point gets the door floor's cell as posInt.
        /// </summary>
        public Transform[] pathPoints;

        /// <summary>
        /// Index in pathPoints of the point that opens the door on each route; inOpenIndex is
        /// counted before the inward list is reversed.
        /// </summary>
        public int outOpenIndex;
        public int inOpenIndex;

        private int outPersonNum = 0;
        private List<PathPosInfo> outPaths;
        private List<PathPosInfo> inPaths;

        /// <summary>
        /// The pending close, kept so a new opening can cancel it.
        /// </summary>
        private IEnumerator closeTask;

        public int OutPersonNum
        {
            get { return outPersonNum; }
            set { outPersonNum = value; }
        }

        public List<PathPosInfo> OutPaths
        {
            get { return outPaths; }
        }

        public List<PathPosInfo> InPaths
        {
            get { return inPaths; }
        }

        public Vector3Int OutPosInt
        {
            get { return floorEntity.posInt; }
        }


        private DoorBinder door;
        private bool opened;

        void Awake()
        {
            outPaths = new List<PathPosInfo>();
            for (int i = 0; i < pathPoints.Length; i++)
            {
                PathPosInfo pathPos = new PathPosInfo();
                pathPos.posInt = floorEntity.posInt;
                pathPos.pos = pathPoints[i].position;
                pathPos.onStair = onStair;
                pathPos.rotEuler = pathPoints[i].rotation.eulerAngles;
                if (i == outOpenIndex)
                {
                    pathPos.doorCheckOpen = true;
                }

                outPaths.Add(pathPos);
            }

            inPaths = new List<PathPosInfo>();
            for (int i = 0; i < pathPoints.Length; i++)
            {
                PathPosInfo pathPos = new PathPosInfo();
                pathPos.posInt = floorEntity.posInt;
                pathPos.pos = pathPoints[i].position;
                pathPos.onStair = onStair;
                pathPos.rotEuler = pathPoints[i].rotation.eulerAngles;
                if (i == inOpenIndex)
                {
                    pathPos.doorCheckOpen = true;
                }

                inPaths.Add(pathPos);
            }
            // Reversed so survivors come back along the same points; with three points and
            // inOpenIndex 2, the flagged point becomes the first. The floor's own position is then
            // added as a ground point so the walk ends on the floor.
            inPaths.Reverse();
            inPaths.Add(new PathPosInfo { posInt = floorEntity.posInt, pos = floorEntity.position, onStair = false, rotEuler = floorEntity.transform.rotation.eulerAngles });
        }

        public void GoOut(CharacterEntity character)
        {
            outPersonNum++;
        }

        public void GoIn(CharacterEntity character)
        {
            outPersonNum--;
        }

        private void CheckOpen()
        {
            if (outPersonNum <= 0)
            {
                outPersonNum = 0;
                SetDoorOpen(false);
            }
            else
            {
                SetDoorOpen(true);
            }
        }

        public void OpenDelayClose()
        {
            SetDoorOpen(true);

            // Each call restarts the timer, so the door closes openDuration seconds after the last
            // survivor passes.
            if (closeTask != null)
            {
                TimeService.Instance.StopTask(closeTask);
            }

            closeTask = TimeService.Instance.CreateScheduledAction(() =>
            {
                SetDoorOpen(false);
            }, openDuration);
            TimeService.Instance.StartTask(closeTask);
        }

        private void SetDoorOpen(bool open)
        {
            // The DoorBinder is looked up on first use. A request for the state the door is
            // already in is skipped, so triggers are not sent again.
            if (!door)
            {
                door = floorEntity.GetComponentInChildren<DoorBinder>();
            }

            if (!door)
            {
                return;
            }

            if (opened == open)
            {
                return;
            }

            door.SetOpen(open);
            opened = open;
        }
    }
}
