/*
 * Simulates a bending liquid stream as a chain of pointsCnt transforms created in Start. Each
 * frame the first point takes the root's position and eases toward its rotation. Each later point
 * eases toward its predecessor's rotation pitched by gravityFactor degrees and sits segLength
 * ahead along its own forward. While on, a pooled SquirtParticle riding the chain is spawned every
 * 0.2 s, and the points are destroyed with the component.
 */
using UnityEngine;
using System.Collections.Generic;
using FullInspector;

public class Squirt : MonoBehaviour {
    public bool isOn;
    public int pointsCnt = 5;
    public float segLength = 1.0f;
    public float gravityFactor = 5f;
    [HideInInspector]public List<Transform> points;
    [HideInInspector]public Transform tr;

    [SerializeField] ParticleSystem initPtc;
    [SerializeField] Transform p_ptc;
    Transform initPtcTr;
    float t;

	void Awake () {
        tr = GetComponent<Transform>();
        initPtcTr = initPtc.transform;
        points = new List<Transform> ();
	}

    void Start () {
        for(int i = 0; i < pointsCnt; i++){
            Transform t = new GameObject(i.ToString()).transform;
            points.Add(t);
        }
	}

    public void Toggle(bool _isOn) {
        isOn = _isOn;
    }

    void Update () {
        for (int i = 0; i < points.Count; i++) {
            Transform p = points [i];
            if (i == 0) {
                Transform root = tr;
                p.rotation = Quaternion.Lerp (p.rotation, root.rotation, Time.deltaTime * 7);
                p.position = root.position;
            } else {
                Transform p_prev = points [i - 1];
                // The pitch compounds down the chain, so with gravityFactor 5 the fourth point
                // settles 15 degrees below the root's aim.
                p.rotation = Quaternion.Lerp (p.rotation, p_prev.rotation * Quaternion.Euler (gravityFactor, 0, 0), Time.deltaTime * 7f);
                p.position = p_prev.position + p.forward * segLength;
            }
        }

        // Reading points[1] every frame requires pointsCnt of at least 2.
        initPtcTr.forward = points [1].position - tr.position;


        t += Time.deltaTime;
        if (t < 0.2f) return;
        t = 0f;

        if (isOn) {
            if (initPtc.isPlaying == false)
                initPtc.Play ();
            
            Transform g = PoolManager.ins.GetObjectFromPool (p_ptc, tr.position, points [1].rotation);
            g.GetComponent<SquirtParticle> ().Init (this);
            
        } else {
            if (initPtc.isPlaying == true)
                initPtc.Stop ();
        }
	}

    void OnDestroy() {
        for (int i = 0; i < points.Count; i++) {
            if (points [i])
                Destroy(points [i].gameObject);
        }
    }
}
