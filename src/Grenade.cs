/*
 * Launches a pooled grenade using the damage info's force as its start velocity, and turns its
 * collider solid after half a second. Contact grenades can explode on collision only one second or
 * more after Init. Otherwise the grenade explodes after the fuse. Exploding spawns the explosion
 * prefab, sends it Init with 100 damage and returns the grenade.
 */
using UnityEngine;
using System.Collections;

public class Grenade : Shot {
    public Transform p_explosion;

    Rigidbody rg;
    Collider col;

    public bool isExplodeOnContact;
    public float delayToDestroy;

	DmgInfo d;
    float initTime;

	protected override void Awake(){
        base.Awake ();
		rg = GetComponent<Rigidbody> ();
        col = GetComponent<Collider> ();
	}
    
	public override void Init(DmgInfo _d){
		d = _d;
        initTime = Time.time;
        StartCoroutine ("IEnum_init", d);
	}

	IEnumerator IEnum_init(DmgInfo d) {
		rg.velocity = d.force;
        yield return new WaitForSeconds (0.5f);
        col.isTrigger = false;
        float t = 0f;
        while (t < delayToDestroy) {
            // The fuse counts 0.1 s waits, so it lasts delayToDestroy rounded up to a tenth, after
            // the initial half second.
            t += 0.1f;
            yield return new WaitForSeconds (0.1f);
        }

        Explode();
	}

	private void OnCollisionEnter(Collision col) {
        if (!isExplodeOnContact)
            return;
        if (Time.time - initTime < 1f)
            return;

        Explode ();
	}


    void Explode() {
        Transform p = PoolManager.ins.GetObjectFromPool (p_explosion, tr.position, Quaternion.identity);
        p.SendMessage("Init", new DmgInfo{dmg = 100f}, SendMessageOptions.DontRequireReceiver);
        PoolManager.ins.ReturnObjToPool (d.prefab, this);
    }
}
