/*
 * While in a Photon room, spins the platform about its z axis and ping-pongs it toward relEndPos,
 * rotated by its starting rotation, both from GameManager's photonT.
 */
using UnityEngine;

public class PlatformMoving : MonoBehaviour
{
    [SerializeField] private float angSpeed = 10f;
    [SerializeField] private float moveInterval = 5f;
    [SerializeField] private Vector3 relEndPos;
    [SerializeField] private AnimationCurve curve;

    private Vector3 startPos;
    private Vector3 endPos;
    [SerializeField] private Transform tr;
    [SerializeField] private Rigidbody rg;

    [HideInInspector] public float angY;
    private float t;
    private float t_refVel;

    float moveIntervalR;

    void Start()
    {
        startPos = tr.position;
        endPos = tr.position + tr.rotation * relEndPos;

        moveIntervalR = 1 / moveInterval;
    }

    void FixedUpdate()
    {
    }


    void Update()
    {
        if (!PhotonNetwork.inRoom)
            return;
        
        if (angSpeed > 0)
        {
            // The angle grows by 5 degrees per unit of photonT; angSpeed only turns rotation on
            // when positive.
            angY = GameManager.ins.photonT * 5;
            rg.MoveRotation(Quaternion.Euler(-90, 0, angY));
            tr.rotation = Quaternion.Euler(-90, 0, angY);
        }

        if (moveInterval > 0)
        {
            // PingPong times the reciprocal gives t in 0 to 1: with interval 5, photonT 7 gives 3,
            // so t is 0.6.
            t = Mathf.PingPong(GameManager.ins.photonT, moveInterval) * moveIntervalR;
            rg.MovePosition(Vector3.Lerp(startPos, endPos, curve.Evaluate(t)));
        }
    }
}
