/*
 * Minigun turret that works like the cannon turret, but only after an opening delay of aniTime
 * seconds, measured from Start. Enemies entering the trigger set the animator's Fire flag, and the
 * current target gets its own effect switched on while the gun shoots. The muzzle flash effect is
 * on while aligned and off when no target is held. Update runs RotateFunc before RandomTarget, and
 * RandomTarget restarts the turn from the current muzzle rotation on every frame, so the gun
 * tracks a moving target at perSecondRotate degrees per second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dravetix.IdleZombie;
using UnityEngine;

public class MiniGunController : MonoBehaviour
{
    enum State
    {
        Idle,
        Rotate,
    }

    public FloorEntity floorEntity;
    /// <summary>
    /// Floor level from which the gun starts in its Stop animation state, checked once in Awake.
    /// </summary>
    public int targetLevel =1;
    
    public float aniTime;

    public Animator animator;
    
    public Transform shootPoint;
    
    public GameObject bullet;
    
    public float bulletSpeed;
    
    public GameObject specialEffects;
    
    public Transform muzzle;
    public float coolingTime = 1;

    public float perSecondRotate = 180;

    public float zombieHeight;

    private Quaternion rawRotation;
    private Quaternion lookatRotation;
    private float lerpTm = 0;
    private float lerpSpeed = 0;

    private Collider targetcollider;

    private List<GameObject> bulletList = new List<GameObject>();
    
    List<Transform> zombies=new List<Transform>();
    
    private bool isAttack;
    
    private int targetNum;
    
    private float timer;

    private State state;

    private bool aniOver;

    private void Awake()
    {
        // Checked once in Awake, so a later level change does not replay this.
        if (floorEntity.CurLevel >= targetLevel)
        {
            animator.Play("Stop");
        }
    }

    void Start()
    {
        state=State.Idle;
        StartCoroutine(AnimateTime());
    }

    // Update is called once per frame
    void Update()
    {
        // Nothing happens, including targeting, until AnimateTime has waited aniTime seconds.
        if(!aniOver)
            return;
        // The target index is read directly, and a destroyed target tests false here, so firing
        // pauses until RandomTarget drops it.
        if (isAttack && zombies[targetNum])
        {
            // Called every frame while attacking, keeping the target's effect on; OnTriggerExit
            // turns it off for the leaving zombie.
            zombies[targetNum].GetComponent<ZombieController>().OpenSpecialEffects(true);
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

    IEnumerator AnimateTime()
    {
        yield return   new WaitForSeconds(aniTime);
        aniOver = true;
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

        // InitRotate reset lerpTm last frame, so t is perSecondRotate * deltaTime / angle: 180,
        // 0.02 s and 45 degrees give 0.08.
        lerpTm += Time.deltaTime * lerpSpeed;
        muzzle.rotation = Quaternion.Lerp(rawRotation, lookatRotation, lerpTm);
        if (lerpTm >= 1)
        {
            muzzle.rotation = lookatRotation;
            // Alignment both allows firing and shows the muzzle flash.
            isAttack = true;
            specialEffects.SetActive(true);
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
        // A zero angle makes this infinite, so the next RotateFunc snaps and sets isAttack.
        lerpSpeed = perSecondRotate / angle;
        lerpTm = 0;
        state = State.Rotate;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            zombies.Add(other.transform);
            animator.SetBool("Fire",true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            other.GetComponent<ZombieController>().OpenSpecialEffects(false);
            zombies.Remove(other.transform);
            // Any Enemy leaving, not just the target, stops firing and forces a fresh pick.
            state = State.Idle;
            isAttack = false;
            animator.SetBool("Fire",false);
            timer = 0;
        }
    }

    void ShootBullet()
    {
        GameObject newBullet = GetCanUsedBullet();
        newBullet.GetComponent<Rigidbody>().velocity = shootPoint.TransformDirection(Vector3.forward * bulletSpeed);
    }

    /// <summary>
    /// Reuses the first inactive pooled bullet, placed at shootPoint; otherwise it clones the
    /// prefab and adds it to the pool.
    /// </summary>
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
        newBullet.transform.SetParent(transform);
        bulletList.Add(newBullet);
        return newBullet;
    }

    void RandomTarget()
    {
        if (zombies.Count == 0)
        {
            specialEffects.SetActive(false);
            return;
        }

        if (state == State.Idle)
        {
            targetNum = UnityEngine.Random.Range(0, zombies.Count);
            if (zombies[targetNum] == null)
            {
                zombies.RemoveAt(targetNum);
                return;
            }
            targetcollider = zombies[targetNum].GetComponent<Collider>();
            timer = 0;
        }
        // A destroyed target or a disabled collider stops the gun and its Fire animation before a
        // new pick.
        if (zombies[targetNum]==null||!targetcollider.enabled)
        {
            zombies.RemoveAt(targetNum);
            state = State.Idle;
            specialEffects.SetActive(false);
            animator.SetBool("Fire",false);
            isAttack = false;
            return;
        }
        // Aims at the target's x and z but at the turret's own y.
        InitRotate(new Vector3(zombies[targetNum].position.x, transform.position.y, zombies[targetNum].position.z));
    }

}
