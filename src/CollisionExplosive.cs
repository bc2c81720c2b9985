/*
 * Flies a pooled projectile straight along its initial forward, advancing every 0.02 s in a
 * coroutine. When life runs out, or on entering any trigger, it spawns the optional spark effect
 * and returns itself to the pool.
 */
using UnityEngine;
using System.Collections;

public class CollisionExplosive : MonoBehaviour {
    public float speed = 10f, life = 7f;
    Vector3 velocity;
    public LayerMask lmask_attackable;

    public Transform p_sparkTr;
    float t;
    
    Transform tr;

    private void Awake() {
        tr = transform;
    }

    public void Init(DmgInfo d) {
        StartCoroutine ("IEnum_init", d);
    }


    IEnumerator IEnum_init(DmgInfo d) {
        t = 0f;

        velocity = speed * tr.forward;
        // Velocity is taken before tr.up is reset, so levelling the transform does not bend the
        // flight path.
        tr.up = Vector3.up;

        WaitForSeconds wait = new WaitForSeconds (0.02f);
        while (true) {
            float deltaTime = 0.02f;
            t += deltaTime;
            if (t < life){
                tr.position += velocity*deltaTime;
            } else {    
                if(p_sparkTr)
                    PoolManager.ins.GetObjectFromPool(p_sparkTr, tr.position, Quaternion.identity);
                PoolManager.ins.ReturnObjToPool (tr);
            }

            yield return wait;
        }
    }

    private void OnTriggerEnter(Collider col) {
        if(p_sparkTr)
            PoolManager.ins.GetObjectFromPool(p_sparkTr, tr.position, Quaternion.identity);
        PoolManager.ins.ReturnObjToPool (tr);
    }
}
