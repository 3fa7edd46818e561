/*
 * Turns this transform about the vertical only, toward target while isRotate is true, with Mortar
 * setting both fields. Each frame, InitRotate recomputes the look rotation and resets lerpTm, so
 * the step is perSecondRotate * deltaTime / angle. With 180, 0.02 s and 90 degrees left, t is
 * 0.04, about 3.6 degrees per frame, and the base snaps once the remaining angle fits in one step.
 */
using UnityEngine;

public class MortarBaseSupport : MonoBehaviour
{
    public float perSecondRotate = 180;

    public bool isRotate;

    public Transform target;

    private Quaternion rawRotation;
    private Quaternion lookatRotation;
    private float lerpTm = 0;
    private float lerpSpeed = 0;

    public float targetHeight;
    
    // Update is called once per frame
    void Update()
    {
        RotateFunc();
    }

    /// <summary>
    /// 旋转逻辑
    /// </summary>
    void RotateFunc()
    {
        // A destroyed target compares equal to null, which stops rotation without a separate flag.
        if (!isRotate || target == null)
        {
            return;
        }

        InitRotate(target.position);


        lerpTm += Time.deltaTime * lerpSpeed;
        transform.rotation = Quaternion.Lerp(rawRotation, lookatRotation, lerpTm);
        if (lerpTm >= 1)
        {
            transform.rotation = lookatRotation;
        }
    }

    /// <summary>
    /// 初始化旋转参数
    /// </summary>
    /// <param name="targetPos">目标地表位置</param>
    void InitRotate(Vector3 targetPos)
    {
        rawRotation = transform.rotation;
        // The look point uses this object's own y, so only yaw changes.
        transform.LookAt(new Vector3(targetPos.x,transform.position.y,targetPos.z));
        lookatRotation = transform.rotation;
        transform.rotation = rawRotation;

        float angle = Quaternion.Angle(rawRotation, lookatRotation);
        lerpSpeed = perSecondRotate / angle;
        lerpTm = 0;
    }

}
