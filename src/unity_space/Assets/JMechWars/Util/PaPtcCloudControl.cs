/*
 * Keeps this object directly above a target each frame, at a fixed height of 100.
 */
using UnityEngine;

public class PaPtcCloudControl : MonoBehaviour {

    public Transform targetTr;
    Transform tr;
    float t;

    void Awake() {
        tr = transform;
    }
    void Update() {
        // Only the target's x and z are followed; targetTr must be assigned, or Update fails every
        // frame.
        tr.position = new Vector3(targetTr.position.x, 100, targetTr.position.z);

    }
}
