/*
 * A MonoBehaviour with no fields or behavior of its own.
 */
namespace Dravetix.IdleZombie
{
    using UnityEngine;
     
    public class CameraFollowTarget : MonoBehaviour
    {
    }
}
