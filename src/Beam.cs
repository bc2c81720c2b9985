/*
 * Draws a fading beam with a LineRenderer. Init starts a coroutine that lays the line from the
 * fire root along its forward axis out to range. Then, once per fixed step for about one second,
 * the coroutine shrinks width and alpha toward zero and finally returns the object to the pool.
 * Continuous beams re-aim the line every step and stop the hit particles.
 */
using UnityEngine;
using System.Collections;
using FullInspector;

public class Beam : Shot {
    public enum Type {OneShot, Countinous, Mining};
    public Type type;
    public float width = 0.5f, duration = 3.0f, range = 1000.0f;
    public ParticleSystem ptc_hit;
    public Transform ptc_hitTr;
    public float energyConsumption = 200f;
    private LineRenderer line;
    public LayerMask mask;

    [HideInInspector]
    public bool isBeamOn;

    protected override void Awake() {
        base.Awake ();
        line = GetComponent<LineRenderer> ();
        ptc_hitTr = ptc_hit.transform;
    }

    public void Init(DmgInfo_Beam d) {
        StartCoroutine ("IEnum_init", d);
    }

    IEnumerator IEnum_init(DmgInfo_Beam d) {
        isBeamOn = true;
        line.SetPositions(new Vector3[]{d.fireRoot.position, d.fireRoot.position + d.fireRoot.forward * range});
        float w = width;
        Color c = new Color (1, 1, 1, 1);

        float t = 0f;
        while (t < 1f) {
            t += Time.fixedDeltaTime;
            switch (type) {
                case Type.Countinous:
                    if(ptc_hit.isPlaying) ptc_hit.Stop();
                    line.SetPositions(new Vector3[]{d.fireRoot.position, d.fireRoot.position + d.fireRoot.forward * range});
                    break;
            }

            // Lerping from the current value by a growing t speeds up the fade, and the step where
            // t reaches 1 drives the width to exactly 0.
            w = Mathf.Lerp (w, 0, t);
            c = Color.Lerp (c, new Color (1, 1, 1, 0), t);
            line.SetWidth (w, w);
            line.SetColors (c, c);
            yield return new WaitForFixedUpdate ();
        }

        PoolManager.ins.ReturnObjToPool (tr);
    }
}
