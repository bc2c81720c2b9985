/*
 * Moves a pooled stream particle along a Squirt's point chain for about 1/0.7 ≈ 1.43 s. Normalized
 * time t picks the segment and the position within it, while start size and alpha follow curves
 * over t. At t above 1, or on a collision, it returns to the pool. A collision also spawns
 * p_onTrigger at the contact, and triggers entered receive OnApplyWater with -10.
 */
using UnityEngine;

public class SquirtParticle : MonoBehaviour {
    public int index;
    public float initSize, endSizle;
    public AnimationCurve curve_forSize, curve_forAlpha;
    public Transform p_onTrigger;

    Squirt squirt;
    Transform tr;
    float t;
    Vector3 initVel;
    ParticleSystem ptc;
    float segCnt, segCntRevert;
    Color c;

    private void Awake() {
        tr = transform;
        ptc = GetComponentInChildren <ParticleSystem>();
        c = ptc.startColor;
    }

    public void Init(Squirt _squirt) {
        //cache
        if (squirt != _squirt) {
            squirt = _squirt;
            segCnt = squirt.pointsCnt - 1; 
            // The segment count and its reciprocal are recomputed only when a different Squirt
            // calls Init.
            segCntRevert = 1f / segCnt;
        }

        index = 0;
        t = 0f;

        ptc.startRotation = Random.Range (0f, 360f);

        ptc.startSize = initSize;
        ptc.startColor = new Color(c.r, c.g, c.b, 0);
        ptc.Play ();
    }

    void Update () {
        index = Mathf.FloorToInt (t * segCnt);
        // With 5 points, t 0.6 gives index 2 and t_forSeg (0.6 % 0.25) × 4 = 0.4, placing the
        // particle 40% from point 2 to point 3.
        float t_forSeg = (t % segCntRevert) * segCnt;

        if (index < squirt.points.Count - 1) {
            tr.position = Vector3.Lerp (squirt.points [index].position, squirt.points [index + 1].position, t_forSeg);
            if(index < squirt.points.Count - 2)
                tr.rotation = Quaternion.Lerp (tr.rotation, squirt.points[index + 2].rotation, Time.deltaTime * segCnt);
        }

        ptc.startSize = Mathf.Lerp(initSize, endSizle, curve_forSize.Evaluate(t));
        ptc.startColor = new Color(c.r, c.g, c.b, Mathf.Lerp (0, 1, curve_forAlpha.Evaluate (t)));

        t += Time.deltaTime*0.7f;
        if (t > 1f) {
            ptc.Stop ();
            PoolManager.ins.ReturnObjToPool (tr);
        }
    }

    private void OnCollisionEnter(Collision col) {
        PoolManager.ins.GetObjectFromPool (p_onTrigger, col.contacts[0].point, p_onTrigger.rotation);
        PoolManager.ins.ReturnObjToPool (tr);
    }

    private void OnTriggerEnter(Collider col) {
        col.SendMessage ("OnApplyWater", -10f, SendMessageOptions.DontRequireReceiver);
    }
}
