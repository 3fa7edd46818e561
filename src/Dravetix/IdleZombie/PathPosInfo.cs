/*
 * Holds one path point's grid cell, world position, rotation, stair and door flags.
 */
using UnityEngine;

namespace Dravetix.IdleZombie
{
    public class PathPosInfo
    {
        public Vector3Int posInt;
        public Vector3 pos;
        public bool onStair;
        public Vector3 rotEuler;
        public bool doorCheckOpen;
    }
}
