/*
 * Shows the average frames per second in the Text on the same object, recomputed every
 * updateInterval seconds and then reset.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiFramePerSecond : MonoBehaviour
{
    float accum = 0f;
    int frames = 0;
    float timeleft;
    public string fps;
    public float updateInterval = 0.5f;
    Text lb_fps;


    void Start()
    {
        lb_fps = GetComponent<Text>();
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Each frame adds timeScale over frame time, so 0.02 s frames at scale 1 add 50 each and
        // average to 50.00.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0)
        {
            fps = "" + (accum / frames).ToString("f2");
            lb_fps.text = fps;

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
