/*
 * Every deltaT seconds, recomputes a target on the startPos to endPod ping-pong from Photon's
 * network time and smooths the transform toward it.
 */
using UnityEngine;

public class PlatformNet : MonoBehaviour
{
    public float interval = 3f;
    public float deltaT = 0.03f;

    public Vector3 startPos;
    public Vector3 endPod;

    float intervalR;
    float t;
    float fraction;
    Vector3 latestCorrrectPos;
    Vector3 refPos;
    Transform tr;

    void Awake()
    {
        tr = transform;
        intervalR = 1 / interval;
        latestCorrrectPos = tr.position;
    }

    void Update()
    {
        t += Time.deltaTime;
        if (t < deltaT)
            return;
        t = 0;
        float t_ = Mathf.PingPong((float)PhotonNetwork.time, interval) * intervalR;
        latestCorrrectPos = Vector3.Lerp(startPos, endPod, t_);


        // Smoothing time is ten steps and the step passed is deltaT itself, because this line runs
        // once per deltaT rather than every frame.
        tr.position = Vector3.SmoothDamp(tr.position, latestCorrrectPos, ref refPos, deltaT * 10, Mathf.Infinity, deltaT);
    }
}
