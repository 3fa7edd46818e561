/*
 * ECS component holding an entity's animation clip index, speed, first-frame flag and loop flag.
 */
using Unity.Entities;
using UnityEngine;

struct InstanceAnimation : IComponentData
{
    public int ClipIndex;
    public float Speed;
    public bool IsFirstFrame;
    public bool Loop;
}
