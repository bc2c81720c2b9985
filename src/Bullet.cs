/*
 * Moves a pooled bullet in ticks of delT seconds, independent of frame rate. Each tick it steps by
 * a fixed displacement and raycasts the segment just covered. Hitting layer 0 spawns the hit
 * effect and returns the bullet without sending damage. Hitting an object not tagged like the
 * shooter, or tagged Hostile, also sends OnHit with the damage info.
 */
using UnityEngine;

public class Bullet : Shot {
    Vector3 velocity, oldPos;
    float rayCheckDist;
    DmgInfo d;
    float t, t_deltaT;

    RaycastHit hit;

    public override void Init (DmgInfo _d){
        t = 0;
        d = _d;
        // velocity is a per-tick displacement, not a speed: with speed 500 and delT 0.03 it is 15
        // units along forward, which equals rayCheckDist.
        velocity = speed * tr.forward * delT;
        rayCheckDist = speed * delT;
        oldPos = tr.position;
    }

    void Update () {
        t_deltaT += Time.deltaTime;

        if (t_deltaT < delT) 
            return;
        t_deltaT = 0f;
        
        t += delT;
        if (t < life) {
            tr.position += velocity;
            if (Physics.Raycast (oldPos, velocity, out hit, rayCheckDist, lmask_attackable.value)) {
                GameObject colGo = hit.transform.gameObject;

                if (colGo.layer == 0) {
                    if (p_hit)
                        PoolManager.ins.GetObjectFromPool (p_hit, hit.point, Quaternion.FromToRotation (p_hit.forward, hit.normal));

                    PoolManager.ins.ReturnObjToPool (d.prefab, this);
                }  else if(colGo.CompareTag(d.from.tag) == false || colGo.CompareTag("Hostile")){
                    if (p_hit)
                        PoolManager.ins.GetObjectFromPool (p_hit, hit.point, Quaternion.FromToRotation (p_hit.forward, hit.normal));

                    colGo.SendMessage ("OnHit", d, SendMessageOptions.DontRequireReceiver);
                    PoolManager.ins.ReturnObjToPool (d.prefab, this);
                }
            }

            oldPos = tr.position;
        } else
            PoolManager.ins.ReturnObjToPool (d.prefab, this);
    }
}
