/*
 * Chasing character driven by a NavMeshAgent that re-targets the agent at target's position once a
 * second. When target's NPCController reports isOver and the agent has arrived, it faces target
 * and switches from the walking attack animation to the idle one. Die stops it, spawns an effect
 * and destroys the object two seconds later.
 */
using Dravetix.IdleZombie;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public class FollowNPC : MonoBehaviour
{
    public bool isMove = false;
    public Transform target;

    private NavMeshAgent autoMove;
    private Animator animator;
    private float time;
    /// <summary>
    /// Seconds between destination updates, so the first update comes one second after start.
    /// </summary>
    private float timer = 1f;

    private const string WalkAttack = "Attack";
    private const string IdleAttack = "IdleAttack";

    public GameObject specialEffect;

    public bool isDie = false;
    void Start()
    {
        autoMove = transform.GetComponent<NavMeshAgent>();
        animator = transform.GetComponent<Animator>();
        animator.SetBool(WalkAttack, true);
    }

    // Update is called once per frame
    void Update()
    {
        if(isDie) return;
        time += Time.deltaTime;
        if (time >= timer)
        {
            StartMove(target.position);
            time = 0;
            isMove = true;
        }
        if (!isMove) return;

        if (target.GetComponent<NPCController>().isOver == true)
        {
            // The character counts as still moving while a path is being computed or more than the
            // stopping distance remains; the check repeats next frame.
            if (autoMove.pathPending || Mathf.Abs(autoMove.remainingDistance) > autoMove.stoppingDistance)
            {
                return;
            }
            isMove = false;
            transform.LookAt(target);
            animator.SetBool(WalkAttack, false);
            animator.SetBool(IdleAttack, true);
        }
    }

    public void Die()
    {
        animator.SetBool(IdleAttack, false);
        animator.SetTrigger("Die");
        autoMove.isStopped = true;
        Vector3 pos = transform.position;
        Instantiate(specialEffect, new Vector3(pos.x, pos.y + 0.05f,pos.z), Quaternion.identity);
        isDie = true;
        Destroy(gameObject, 2f);
    }

    private void StartMove(Vector3 targetPos)
    {
        autoMove.SetDestination(targetPos);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Only the Die animation trigger fires here; the agent stop, isDie flag and
            // destruction done in Die are not applied.
            animator.SetTrigger("Die");
        }
    }
}
