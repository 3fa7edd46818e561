/*
 * Turret logic: enemies entering this object's trigger are collected, one is picked at random, and
 * the muzzle turns toward it. Once the muzzle is aligned, Update fires a pooled bullet every
 * coolingTime seconds. Each frame Update runs RotateFunc before RandomTarget, and RandomTarget
 * restarts the turn from the muzzle's current rotation through InitRotate, so the muzzle keeps
 * tracking a moving target. State, isAttack and timer are shared: any Enemy leaving resets all
 * three, which forces a fresh random pick on the next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Cannon : MonoBehaviour
{
    /// <summary>
    /// Idle means a new target must be picked; Rotate means a target is held and being tracked.
    /// </summary>
    enum State
    {
        Idle,
        Rotate,
    }

    public GameObject bullet;
    
    public Transform shootPoint;
    
    public float bulletSpeed;
    
    public Transform muzzle;
    
    public float coolingTime = 1;
    
    /// <summary>
    /// Turn rate in degrees per second, which InitRotate turns into a lerp speed.
    /// </summary>
    public float perSecondRotate = 180;

    /// <summary>
    /// World y of the point the muzzle aims at; the target's own height is ignored.
    /// </summary>
    public float zombieHeight = 0.2f;

    private Quaternion rawRotation;
    private Quaternion lookatRotation;
    private float lerpTm = 0;
    private float lerpSpeed = 0;
    
    private bool isAttack;
    
    private int targetNum;
    
    private float timer;
    
    private Collider targetcollider;

    /// <summary>
    /// Bullet pool: inactive entries are reused before a new clone is made.
    /// </summary>
    private List<GameObject> bulletList = new List<GameObject>();
    
    List<Transform> zombies=new List<Transform>();
    
    private State state;
    
    void Start()
    {
        state = State.Idle;
    }

    // Update is called once per frame
    void Update()
    {
        if (isAttack)
        {
            // The cooldown only runs while aligned, so the first shot comes coolingTime seconds
            // after alignment.
            timer += Time.deltaTime;
            if (timer >= coolingTime)
            {
                ShootBullet();
                timer = 0;
            }
        }
        RotateFunc();
        RandomTarget();

    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            zombies.Add(other.transform);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            zombies.Remove(other.transform);
            state = State.Idle;
            isAttack = false;
            timer = 0;
        }
    }

    void ShootBullet()
    {
        GameObject newBullet = GetCanUsedBullet();
        // TransformDirection keeps the vector's length, so the world velocity has magnitude
        // bulletSpeed along shootPoint's forward.
        newBullet.GetComponent<Rigidbody>().velocity = shootPoint.TransformDirection(Vector3.forward * bulletSpeed);
    }

    public GameObject GetCanUsedBullet()
    {
        foreach (var s in bulletList)
        {
            if (!s.activeSelf)
            {
                s.SetActive(true);
                s.transform.position = shootPoint.position;
                s.transform.rotation = shootPoint.rotation;
                return s;
            }
        }

        var newBullet = Instantiate(bullet, shootPoint.position, shootPoint.rotation);
        // Pooled bullets are parented to the turret, so they don't turn with the muzzle.
        newBullet.transform.SetParent(transform);
        bulletList.Add(newBullet);
        return newBullet;
    }


        /// <summary>
    /// 旋转逻辑
    /// </summary>
    void RotateFunc()
    {
        if (state != State.Rotate)
        {
            return;
        }

        // InitRotate reset lerpTm to 0 on the last frame, so this step is perSecondRotate *
        // deltaTime / angle: with 180, 0.02 s and 90 degrees left, t is 0.04, about 3.6 degrees
        // this frame.
        lerpTm += Time.deltaTime * lerpSpeed;
        muzzle.rotation = Quaternion.Lerp(rawRotation, lookatRotation, lerpTm);
        // Reaching 1 means the remaining angle fits in one frame; isAttack then stays true until
        // the target is dropped or an Enemy leaves.
        if (lerpTm >= 1)
        {
            muzzle.rotation = lookatRotation;
            isAttack = true;
        }
    }

    /// <summary>
    /// 初始化旋转参数
    /// </summary>
    /// <param name="targetPos">目标地表位置</param>
    void InitRotate(Vector3 targetPos)
    {
        rawRotation = muzzle.rotation;
        muzzle.LookAt(targetPos);
        lookatRotation = muzzle.rotation;
        muzzle.rotation = rawRotation;

        float angle = Quaternion.Angle(rawRotation, lookatRotation);
        // A zero angle gives an infinite speed, so the next RotateFunc snaps straight to the
        // target and allows firing.
        lerpSpeed = perSecondRotate / angle;
        lerpTm = 0;
        state = State.Rotate;
    }

    void RandomTarget()
    {
        if (zombies.Count == 0)
        {
            return;
        }

        if (state == State.Idle)
        {
            targetNum = UnityEngine.Random.Range(0, zombies.Count);
            // Destroyed zombies compare equal to null in Unity; they are dropped and the pick is
            // retried on the next frame.
            if (zombies[targetNum] == null)
            {
                zombies.RemoveAt(targetNum);
                return;
            }
            targetcollider = zombies[targetNum].GetComponent<Collider>();
            timer = 0;
        }

        // Runs every frame for the held target: a destroyed object or a disabled collider counts
        // as gone.
        if (zombies[targetNum] == null || !targetcollider.enabled)
        {
            zombies.RemoveAt(targetNum);
            state = State.Idle;
            isAttack = false;
            return;
        }
        
        InitRotate(new Vector3(zombies[targetNum].position.x, zombieHeight, zombies[targetNum].position.z));
    }
}
