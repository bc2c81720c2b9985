/*
 * Moves a 2D platform each physics step from GameManager's shared photonT clock, so equal photonT
 * values give equal positions. With a SplineUser it loops along the spline once per interval;
 * otherwise it ping-pongs between its start and start plus endOffset, shaped by the curve.
 */
using UnityEngine;
using Dreamteck.Splines;

public class Platform2D : MonoBehaviour
{
    [SerializeField] private float interval = 3f;
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private Vector3 endOffset;
    [SerializeField] private bool isInverse;

    private Transform tr;
    private Rigidbody2D rg2d;

    private Vector3 startPos;
    private Vector3 endPos;
    private float t;
    private float t0;
    private float intervalR;

    private SplineUser slUser;

    void Awake()
    {
        tr = transform;
        rg2d = GetComponent<Rigidbody2D>();
        slUser = GetComponent<SplineUser>();

        startPos = tr.position;
        endPos = startPos + endOffset;

        intervalR = 1 / interval;
    }

    void FixedUpdate()
    {
        if (slUser)
        {
            if (isInverse)
                t = Mathf.Repeat((-GameManager.ins.photonT) * intervalR, 1);
            else
                t = ((GameManager.ins.photonT) * intervalR) % 1;

            rg2d.MovePosition(slUser.EvaluatePosition(t));
        }
        else
        {
            t = Mathf.PingPong(GameManager.ins.photonT, interval) * intervalR;

            rg2d.MovePosition(Vector3.Lerp(startPos, endPos, curve.Evaluate(t)));
        }
    }
}
