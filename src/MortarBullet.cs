/*
 * Mortar shell that arcs toward its target. On the first frame with a target, PreLaunch and Launch
 * give the Rigidbody a ballistic velocity, raising maxLaunch by 0.3 and retrying while no solution
 * exists. After that, Move overwrites the position every frame. It slides a virtual point from the
 * spawn point toward the live target at a speed that keeps growing, then lifts it on a sine arc
 * and faces the direction of travel. Hitting an Enemy applies damage; hitting Enemy or Floor
 * spawns the impact effect and destroys the shell.
 */
using Dravetix.IdleZombie;
using UnityEngine;

public class MortarBullet : MonoBehaviour
{
    private Rigidbody rgb;
    public float maxLaunch = 1;
    public  float speed = 0.5f;
    /// <summary>
    /// Units per second added to speed for every second of flight.
    /// </summary>
    public  float speedUpOverTime = 0.1f;

    /// <summary>
    /// Arc height per unit of launch distance; zero or below gives a straight path.
    /// </summary>
    public  float ballisticOffset = 0.5f;
    
    public GameObject target;

    private Vector3 originPoint;
    private  Vector3 aimPoint;

    private Vector3 myVirtualPosition;
    private Vector3 myPreviousPosition;
    
    bool sw=false;

    bool actived=false;
    
    /// <summary>
    /// Seconds since movement started, used with speed to advance the virtual point.
    /// </summary>
    float counter;

    public GameObject specialEffects;

    private bool isDestroy;

    void Start()
    {
        rgb = this.GetComponent<Rigidbody>();
        sw = true;
        if (target == null)
        {
            // A shell spawned without a target removes itself.
            Destroy(gameObject);
        }
        else
        {
            aimPoint = target.transform.position;
        }

        originPoint = myVirtualPosition = myPreviousPosition = transform.position;
    }


    void Update()
    {
        // Destroy only takes effect at the end of the frame, so this flag stops Update after a
        // hit.
        if (isDestroy)
            return;
        // Movement only runs while the target exists; once it is destroyed, the shell stops
        // moving.
        if (target != null)
        {
            if (actived==false)
            {
                actived = true;
                PreLaunch();
            }
            else
            {
                if ((sw == true))
                {
                    if (rgb.isKinematic == false)
                    {
                        Move();
                    }
                }
            }
        }
    }

    void PreLaunch()
    {
        float targetx = this.target.transform.position.x;
        
        float targety = this.target.transform.position.y;
        
        float targetz = this.target.transform.position.z;
        
        float originx = transform.position.x;
        
        float originy = transform.position.y;
        
        float originz = transform.position.z;

        float x = Mathf.Abs(targetx - originx);
        
        float y = targety - originy;
        
        float z = Mathf.Abs(targetz - originz);

        // 1.57075 is roughly pi/2, so theta is the complement of the angle from the
        // projectile-range formula, using launch speed maxLaunch and dravetix 9.8. When maxLaunch
        // is too small the square root is NaN.
        float theta = 1.57075f -
                    Mathf.Atan((Mathf.Pow(maxLaunch, 2) + Mathf.Sqrt(Mathf.Pow(maxLaunch, 4) - 9.8f * (9.8f * Mathf.Pow(x, 2) + 2 * y * Mathf.Pow(maxLaunch, 2) + 2 * z * Mathf.Pow(maxLaunch, 2)))) / (9.8f * x));
        
        float xMove = Mathf.Sin(theta) * maxLaunch;
        
        float y_Move = Mathf.Cos(theta) * maxLaunch;
        
        float zMove = Mathf.Tan(theta) * maxLaunch;

        if (targetx - originx < 0)
        {
            xMove = -xMove;
        }

        if (targetz - originz < 0)
        {
            zMove = -zMove;
        }
        
        // Only the vertical speed is passed on; Launch recomputes the full velocity for the
        // predicted point.
        Calculation(y_Move);
        
        sw = true;
    }

    void Calculation(float speedy)
    {
        // 2 * vy / 9.81 is the flight time for vertical speed vy; the current Time.time is wrapped
        // into that range and used as the lead time.
        NextPosition(Time.time % (speedy / 9.81f * 2));
    }

    void NextPosition(float airtime)
    {
        float x = target.transform.position.x;
        
        float y = target.transform.position.y;
        
        float z = target.transform.position.z;
        
        // Requires a Rigidbody on the target, whose velocity predicts where it will be after
        // airtime.
        float vecy = target.GetComponent<Rigidbody>().velocity.y;
        
        float vecx = target.GetComponent<Rigidbody>().velocity.x;
        
        float vecz = target.GetComponent<Rigidbody>().velocity.z;

        Launch(x + vecx * airtime, y + vecy * airtime, z + vecz * airtime);
    }

    void Launch(float xTarget, float yTarget, float zTarget)
    {
        rgb.isKinematic = false;

        float originx = transform.position.x;
        
        float originy = transform.position.y;
        
        float originz = transform.position.z;

        float x = Mathf.Abs(xTarget - originx);
        
        float y = yTarget - originy;
        
        float z = Mathf.Abs(zTarget - originz);

        float theta = 1.57075f - Mathf.Atan((Mathf.Pow(maxLaunch, 2) + Mathf.Sqrt(Mathf.Pow(maxLaunch, 4) - 9.8f * (9.8f * Mathf.Pow(x, 2) + 2 * y * Mathf.Pow(maxLaunch, 2) + 2 * z * Mathf.Pow(maxLaunch, 2)))) / (9.8f * x));
        
        float xMove = Mathf.Sin(theta) * maxLaunch;
        
        float y_Move = Mathf.Cos(theta) * maxLaunch;
        
        float zMove = Mathf.Tan(theta) * maxLaunch;

        if (xTarget - originx < 0)
        {
            xMove = -xMove;
        }

        // NaN means maxLaunch cannot reach the point. For example, with x 2 and y, z 0, a solution
        // needs maxLaunch^4 >= 384.16, so starting from 1 it takes 12 retries to reach 4.6.
        if (!float.IsNaN(xMove) && !float.IsNaN(y_Move))
        {
            rgb.velocity = new Vector3(xMove, y_Move, zMove);
        }
        else
        {
            maxLaunch += 0.3f;
            PreLaunch();
        }
    }

    void Move()
    {
        counter += Time.deltaTime;

        // Speed grows linearly: with 0.5 and 0.1, after 5 seconds it is 1.
        speed += Time.deltaTime * speedUpOverTime;

        if (target != null)
        {
            aimPoint = target.transform.position;
        }
    
        Vector3 originToAim = aimPoint - originPoint;
        // Measured before myVirtualPosition moves, so the arc below uses last frame's progress.
        Vector3 distanceToAim = aimPoint - myVirtualPosition;
    
        // The fraction is the distance covered over the total launch distance, clamped by Lerp, so
        // the point rests on the aim point once reached.
        myVirtualPosition = Vector3.Lerp(originPoint, aimPoint, counter * speed / originToAim.magnitude);
    
        transform.position = AddBallisticOffset(originToAim.magnitude, distanceToAim.magnitude);
    
        LookAtDirection(transform.position - myPreviousPosition);

        myPreviousPosition = transform.position;
    }

    Vector3 AddBallisticOffset(float originDistance, float distanceToAim)
    {
        if (ballisticOffset > 0.0f)
        {
            // Progress 0 or 1 gives no lift and halfway gives the peak: with distance 10 and
            // ballisticOffset 0.5, the peak is 5 units up.
            float distancePercentage = Mathf.Sin(Mathf.PI * ((originDistance - distanceToAim) / originDistance));

            distancePercentage *= originDistance;

            return myVirtualPosition + (ballisticOffset * distancePercentage * Vector3.up);
        }
        else
        {
            return myVirtualPosition;
        }
    }

    void LookAtDirection(Vector3 direction)
    {
        transform.forward = direction;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Enemy"))
        {
            // The Enemy must carry an IDamagable component.
            other.transform.GetComponent<IDamagable>().OnDamage();
            Instantiate(specialEffects,transform.position,Quaternion.identity);
            Destroy(gameObject);
            isDestroy = true;
        }

        if (other.CompareTag("Floor"))
        {
            Instantiate(specialEffects,transform.position,Quaternion.identity);
            Destroy(gameObject);
            isDestroy = true;
        }
    }
}
