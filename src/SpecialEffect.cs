using UnityEngine;

public class SpecialEffect : MonoBehaviour
{
    public float disappeared = 3f;
    // Start is called before the first frame update
    void Start()
    {
        // The object is destroyed after a fixed lifetime, counted from Start.
        Destroy(gameObject, disappeared);
    }
}
