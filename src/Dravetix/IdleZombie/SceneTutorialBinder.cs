/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using Dravetix.Data;

//拖至场景指定节点
namespace Dravetix.IdleZombie
{
    public class SceneTutorialBinder : MonoBehaviour
    {
       
    }
}
