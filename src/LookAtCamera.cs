/*
 * Turns its object to face the main camera every frame.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    private Transform mainCamera;
    void Start()
    {
        mainCamera = Camera.main.transform;
    }

    private void Update()
    {
        transform.LookAt(mainCamera);
    }
 

}
