/*
 * Flies a pooled projectile on a ballistic arc without a Rigidbody. Each delT tick in FixedUpdate
 * adds gravity to velocity, moves by velocity × delT and raycasts that step. As with Bullet,
 * hitting anything not tagged like the shooter, or tagged Hostile, sends OnHit and returns it to
 * the pool, as does running out of life.
 */
using UnityEngine;

public class ThrowableNonPhysics : Shot {
    Vector3 velocity, oldPos, gravity;
    DmgInfo d;
    float t, t_deltaT;

    protected override void Awake() {
        base.Awake ();
        gravity = Physics.gravity;
    }

    public override void Init (DmgInfo _d){
        t = 0;
        d = _d;
        velocity = tr.forward * speed;
        oldPos = tr.position;
    }

    RaycastHit[] hits = new RaycastHit[1];

    void FixedUpdate () {
        t_deltaT += Time.fixedDeltaTime;
        if (t_deltaT < delT) 
            return;
        t_deltaT = 0f;

        t += delT;
        if (t < life) {
            velocity += gravity * delT;
            tr.position += velocity*delT;
            // Because the move used the same updated velocity, this ray spans exactly the step
            // just taken from oldPos.
            if (Physics.RaycastNonAlloc (oldPos, velocity, hits, velocity.magnitude*delT, lmask_attackable.value) > 0 ) {
                Transform h = hits[0].transform;

                if (h.CompareTag(d.from.tag) == false || h.CompareTag("Hostile")) {
                    if (p_hit)
                        PoolManager.ins.GetObjectFromPool (p_hit, hits [0].point, Quaternion.FromToRotation (p_hit.forward, hits [0].normal));

                    h.SendMessage ("OnHit", d, SendMessageOptions.DontRequireReceiver);
                    PoolManager.ins.ReturnObjToPool (d.prefab, this);
                }
            }

            oldPos = tr.position;
        } else
            PoolManager.ins.ReturnObjToPool (d.prefab, this);
    }
}
