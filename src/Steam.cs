/*
 * Plays a set of steam particle systems while enabled. Once per second it searches a sphere of
 * radius dist around the first system's position for the Actor whose centre lies most nearly along
 * that system's heading. A candidate is kept only if its dot product exceeds largestDot. Heading
 * and origin are captured once, at enable time.
 */
using UnityEngine;

public class Steam : MonoBehaviour {
    public ParticleSystem[] ptcs;
    public LayerMask lMask;
    public float dist;
    public float largestDot = 0.8f;
    Vector3 headingDir, originPos;
    float t;

    private void OnEnable() {
        headingDir = ptcs [0].transform.forward;
        originPos = ptcs [0].transform.position;
        for (int i = 0; i < ptcs.Length; i++)
            ptcs [i].Play ();
    }

    private void OnDisable() {
        for (int i = 0; i < ptcs.Length; i++)
            ptcs [i].Stop ();
    }

    private void Update() {
        t += Time.deltaTime;
        if (t < 1f)
            return;
        t = 0f;

        Actor a = null;
        Collider[] colAry = Physics.OverlapSphere(originPos, dist, lMask.value);
        if (colAry.Length > 0) {
            // The default 0.8 limits candidates to roughly 37 degrees from the heading, and each
            // better match raises the bar.
            float largestDot = this.largestDot;
            for (int i = 0; i < colAry.Length; i++) {
                Actor sa = colAry [i].GetComponent<Actor> ();
                float dot = Vector3.Dot (headingDir, (sa.tr.position + sa.centerOffset - originPos).normalized);
                if (dot > largestDot) {
                    largestDot = dot;
                    a = sa;
                }
            }


        }

        if (a) {
            print ("apply steam dmg!");
        }
    }
}
