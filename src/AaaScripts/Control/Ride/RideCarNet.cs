/*
 * Syncs a car over Photon. The owner writes hp, position and rotation. Other clients read them and
 * store the pose they held on arrival. FixedUpdate then moves the kinematic rigidbody from that
 * stored pose toward the received one.
 */
using UnityEngine;

public class RideCarNet : MonoBehaviour {
    Transform tr;
    Rigidbody rg;
    PhotonView pView;
    RideCar car;

    float hp;

    Vector3 latestCorrectPos;
    Vector3 onUpdatePos;
    Quaternion latestCorrectRot;
    Quaternion onUpdateRot;

    float fraction;

    void Awake() {
        tr = transform;
        rg = GetComponent<Rigidbody>();
        pView = GetComponent<PhotonView>();
        car = GetComponent<RideCar>();

        latestCorrectPos = tr.position;
        onUpdatePos = tr.position;

        latestCorrectRot = tr.rotation;
        onUpdateRot = tr.rotation;
    }

    private void FixedUpdate() {
        if(!PhotonNetwork.inRoom) return;

        if(pView.isMine) {

        } else {
            // Rises by 0.1 per physics step, so the target is reached in ten steps; past 1 the
            // Lerp clamps and holds the pose.
            fraction += 0.1f;

            rg.MovePosition(Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction));
            rg.MoveRotation(Quaternion.Lerp(onUpdateRot, latestCorrectRot, fraction));
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        // The write order of hp, position and rotation must match the read order below.
        if(stream.isWriting) {
            latestCorrectPos = rg.position;
            latestCorrectRot = rg.rotation;

            stream.Serialize(ref hp);
            stream.Serialize(ref latestCorrectPos);
            stream.Serialize(ref latestCorrectRot);
        } else {
            stream.Serialize(ref hp);
            stream.Serialize(ref latestCorrectPos);
            stream.Serialize(ref latestCorrectRot);

            // The present pose becomes the start of a new interpolation, and fraction restarts at
            // 0.
            onUpdatePos = rg.position;
            onUpdateRot = rg.rotation;
            fraction = 0;
        }
    }
}
