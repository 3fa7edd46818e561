using UnityEngine;

public class JieTu : MonoBehaviour
{
    int shuchu;

    // Use this for initialization
    void Start()
    {
        shuchu = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            // Each D press writes a new numbered file; the counter resets per run, so earlier
            // files get overwritten.
            ScreenCapture.CaptureScreenshot("JieTu" + shuchu + ".png");

            shuchu++;
        }
    }
}
