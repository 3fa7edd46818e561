/*
 * Mortar turret: it picks a random enemy from those inside its trigger and, on picking, hands it
 * to MortarBaseSupport, which yaws the base. It then turns the muzzle toward a point at
 * zombieHeight below the target. Once aligned, Update spawns a new homing MortarBullet every
 * coolingTime seconds, aimed at the current target, with a brief flash and the Fire trigger.
 * RandomTarget restarts the muzzle turn each frame after RotateFunc, so the mortar keeps tracking.
 * Dropping a target or any Enemy leaving clears the state and stops the base rotation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Mortar : MonoBehaviour
{
    enum State
    {
        Idle,
        Rotate,
    }
    public float coolingTime = 1;

    public float perSecondRotate = 180;

    public Animator animator;
    
    public GameObject specialEffects;
    
    public Transform shootPoint;
    
    public GameObject bullet;

    public Transform muzzle;

    public float zombieHeight;

    public MortarBaseSupport mortarBaseSupport;
    
    
    private Quaternion rawRotation;
    private Quaternion lookatRotation;
    private float lerpTm = 0;
    private float lerpSpeed = 0;

    private Collider targetcollider;

    private List<GameObject> bulletList = new List<GameObject>();
    
    
    private bool isAttack;
    
    private int targetNum;
    
    private float timer;

    private State state;
    
    List<Transform> zombies=new List<Transform>();
    // Start is called before the first frame update
    void Start()
    {
        state = State.Idle;
    }

    // Update is called once per frame
    void Update()
    {
        // Indexes the current target directly; a destroyed target tests false, so firing waits for
        // RandomTarget to drop it.
        if (isAttack && zombies[targetNum])
        {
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

    
    /// <summary>
    /// 旋转逻辑
    /// </summary>
    void RotateFunc()
    {
        if (state != State.Rotate)
        {
            return;
        }

        // lerpTm was reset by InitRotate last frame, so t is perSecondRotate * deltaTime / angle,
        // a step of about perSecondRotate * deltaTime degrees.
        lerpTm += Time.deltaTime * lerpSpeed;
        muzzle.rotation = Quaternion.Lerp(rawRotation, lookatRotation, lerpTm);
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
        // A zero angle gives an infinite speed, so the next RotateFunc snaps and allows firing.
        lerpSpeed = perSecondRotate / angle;
        lerpTm = 0;
        state = State.Rotate;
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
            // The base stops turning whenever any Enemy leaves, until a new target is picked.
            mortarBaseSupport.isRotate = false;
        }
    }

    void ShootBullet()
    {
        GetCanUsedBullet();
    }

    /// <summary>
    /// Every shot is a fresh clone rather than a reused one. The bullet gets the current target so
    /// it can home in on it.
    /// </summary>
    public GameObject GetCanUsedBullet()
    {
       GameObject newBullet=  Instantiate(bullet, shootPoint.position, shootPoint.rotation);
       specialEffects.SetActive(true);
       StartCoroutine(CloseEffects());
       animator.SetTrigger("Fire");
       newBullet.GetComponent<MortarBullet>().target = zombies[targetNum].gameObject;
        bulletList.Add(newBullet);
        return newBullet;
    }

    IEnumerator CloseEffects()
    {
        // The flash stays on for 0.8 seconds of scaled time after each shot.
        yield return  new WaitForSeconds(0.8f);
        specialEffects.SetActive(false);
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
            if (zombies[targetNum] == null)
            {
                zombies.RemoveAt(targetNum);
                return;
            }
            targetcollider = zombies[targetNum].GetComponent<Collider>();
            // The base receives the target only when a new one is picked, not on every frame.
            mortarBaseSupport.target = zombies[targetNum];
            mortarBaseSupport.isRotate = true;
            
            timer = 0;
        }
        if (zombies[targetNum]==null||!targetcollider.enabled)
        {
            zombies.RemoveAt(targetNum);
            state = State.Idle;
            mortarBaseSupport.isRotate = false;
            isAttack = false;
            return;
        }
        // Aims at the target's x and z at the fixed zombieHeight.
        InitRotate(new Vector3(zombies[targetNum].position.x, zombieHeight, zombies[targetNum].position.z));
    }
}
