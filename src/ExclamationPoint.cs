/*
 * Marker that faces the main camera every frame and deactivates its object delayTime seconds after
 * each time it is enabled.
 */
using UnityEngine;

public class ExclamationPoint : MonoBehaviour
{
    private Transform mainCamera;
    public float delayTime = 1f;
    private void Start()
    {
        mainCamera = Camera.main.transform;
    }
    private void Update()
    {
        transform.LookAt(mainCamera);

    }

    private void OnEnable()
    {
        Invoke("HideBullet", delayTime);
    }

    private void HideBullet()
    {
        gameObject.SetActive(false);
    }
}
