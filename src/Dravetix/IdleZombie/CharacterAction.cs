/*
 * Holds one character action: its type, a target grid cell and a path target.
 */
using Unity.Entities;
using Unity.Mathematics;

using Vector3 = UnityEngine.Vector3;

namespace Dravetix.IdleZombie
{
    public class CharacterAction
    {
        public CharacterActionType actionType;
        //目標位置
        public UnityEngine.Vector3Int posInt;
        //目標
        public IPathTarget target;
    }
}
