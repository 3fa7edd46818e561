/*
 * Opens and closes a door by setting the animator bool "Door" to true when a Player-tagged
 * collider enters the trigger and to false when it leaves.
 */
using UnityEngine;

public class DoorController : MonoBehaviour
{
    public Animator animator;

    private const string player = "Player";
    private const string door = "Door";
    private void OnTriggerEnter(Collider other)
    {
        if(other.CompareTag(player))
        {
            animator.SetBool(door, true);
        }

    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag(player))
        {
            animator.SetBool(door, false);
        }
    }
}
