/*
 * Runs a pooled fire. Each enable restores the initial lifetime, waits a random delay under one
 * second, and starts the particles. After that, lifetime drops by one per second while a sphere of
 * radius is overlapped. OnApplyWater adds its argument, so negative values shorten the burn. At
 * zero the particles stop and the object returns to the pool three seconds later.
 */
using UnityEngine;
using System.Collections;
using FullInspector;

public class Fire : BaseBehavior<FullSerializerSerializer> {
    public float lifTime = 20f;
    

    public float radius;
    public Buff buff;
    public BuffS buffS;

    ParticleSystem ptc;
    float initLifeTime;
    Transform tr;

    protected override void Awake() {
        base.Awake();
        ptc = GetComponentInChildren<ParticleSystem> ();
        tr = transform;
        // Keeping the inspector value lets every reuse from the pool start with the full lifetime.
        initLifeTime = lifTime;
    }

    private void OnEnable() {
        StartCoroutine ("IEnum_update");
    }

    IEnumerator IEnum_update() {
        lifTime = initLifeTime;
        yield return new WaitForSeconds (Random.Range (0f, 1f));
        ptc.Play ();
        while (lifTime > 0) {
            lifTime--;
            Collider[] cols = Physics.OverlapSphere (transform.position, radius, 1048832);
            foreach (Collider c in cols) {
                if(c.gameObject.layer == 8){
                    Pawn p = c.GetComponent<Pawn>();
                }
            }

            yield return new WaitForSeconds (1f);
        }
        print ("extinguished");
        ptc.Stop ();
        yield return new WaitForSeconds (3f);
        PoolManager.ins.CheckAndReturnObjToPool (tr);
    }

    private void OnApplyWater(float deltaLifeTime) {
        lifTime += deltaLifeTime;
    }
}
