/*
 * Base of pooled projectiles: caches its transform and holds shared speed, life, tick length and
 * hit settings.
 */
using UnityEngine;

public class Shot : MonoBehaviour {
    public Transform tr;
    public LayerMask lmask_attackable;

    public Transform p_hit;

    public float speed = 500f, life = 3f, delT = 0.03f; 

    protected virtual void Awake() {
        tr = transform;
    }

    public virtual void Init (DmgInfo d){}
}
