/*
 * Flies a pooled missile in two phases. First comes a physics launch with a velocity change of
 * forceAtShot for nonBoostDuration seconds. Then a kinematic phase steps every delT: it
 * accelerates toward speed, optionally steers at the target, checks a proximity fuse and raycasts
 * for direct hits. Life running out, the fuse or a hit ends the loop, hides the mesh and pools the
 * missile seven seconds later.
 */
using UnityEngine;
using System.Collections;

public class Missile : Shot {
    [SerializeField] ParticleSystem ptc_afterBurner;
    [SerializeField] GameObject mesh;
    Rigidbody rg;
    RaycastHit[] hits = new RaycastHit[1];

    public float forceAtShot = 60f;
    public float nonBoostDuration = 1f;
    public float boostAccelFactor = 0.6f;
    public float rotSpeedFactor = 7f;
    public float explosionCheckRadius;
    [SerializeField] bool isGuided;
    [SerializeField] bool isExplosiveOnDead;

    protected override void Awake() {
        base.Awake ();
        rg = GetComponent<Rigidbody> ();
    }

    public override void Init(DmgInfo d) {
        StartCoroutine ("IEnum_Init", d);
    }

    IEnumerator IEnum_Init(DmgInfo d) {
        float t = 0f;
        Vector3 oldPos = transform.position;
        mesh.SetActive (true);
        float currentSpeed = 0;
        rg.isKinematic = false;
        rg.AddForce (tr.forward * forceAtShot, ForceMode.VelocityChange);
        yield return new WaitForSeconds (nonBoostDuration);
        // The launch speed measured here becomes the starting speed of the kinematic phase, which
        // moves the transform directly.
        currentSpeed = rg.velocity.magnitude;
        rg.isKinematic = true;
        ptc_afterBurner.Play (true);
        WaitForSeconds wait = new WaitForSeconds (delT);
        bool isPassThroughTarget = false;
        while (true) {
            if(currentSpeed < speed)
                currentSpeed += delT * speed * boostAccelFactor;//가속
            t += delT;
            if(t > life){
                if(isExplosiveOnDead)
                    PoolManager.ins.GetObjectFromPool(p_hit, tr.position, tr.rotation);
                break;
            }

            //유도
            if(isGuided && d.to && !isPassThroughTarget){
                // A negative local Z means the target is behind; guidance then stops for good and
                // the target receives OnEnemyShotMissed.
                float localDistZ = tr.InverseTransformPoint(d.to.rg.position).z;
                if(localDistZ < 0){
                    isPassThroughTarget = true;
                    d.to.SendMessage("OnEnemyShotMissed", this, SendMessageOptions.DontRequireReceiver);
                }   else
                    tr.rotation = Quaternion.Lerp(tr.rotation, Quaternion.LookRotation(d.to.rg.position - tr.position), Time.deltaTime * rotSpeedFactor);
            }

            //근접신관
            if (explosionCheckRadius > 0f) {
                bool isProximityExploded = false;
                // Only colliders tagged Hostile trigger the fuse, which spawns the blast effect
                // but sends no OnHit from here.
                Collider[] hitCols = Physics.OverlapSphere (tr.position, explosionCheckRadius, lmask_attackable.value);
                for (int i = 0; i < hitCols.Length; i++) {
                    if (hitCols [i].CompareTag ("Hostile")) {
                        PoolManager.ins.GetObjectFromPool(p_hit, tr.position, tr.rotation);
                        print("?");
                        isProximityExploded = true;
                        break;
                    }
                }
                if (isProximityExploded)
                    break;
            }

            tr.position += tr.forward * currentSpeed * delT;
            // The ray runs from oldPos for the full-speed step length speed × delT, even while
            // currentSpeed is still lower.
            if (Physics.RaycastNonAlloc (oldPos, tr.forward, hits, speed*delT, lmask_attackable.value) > 0) {
                Transform h = hits[0].transform;

                // Objects sharing the shooter's tag are passed through unless that tag is Hostile.
                if(h.CompareTag(d.from.tag) == false || h.CompareTag("Hostile")) {
                    tr.position = hits[0].point;
                    if (p_hit)
                        PoolManager.ins.GetObjectFromPool (p_hit, hits[0].point, Quaternion.FromToRotation (p_hit.forward, hits[0].normal));
                    
                    
                    // force becomes the unit forward vector and hit the raycast result, written
                    // into this coroutine's own copy of the struct.
                    d.force = transform.forward;
                    d.hit = hits[0];
                    h.SendMessage ("OnHit", d, SendMessageOptions.DontRequireReceiver);
                    break;
                }
            }

            oldPos = tr.position;
            yield return wait;
        }

        ptc_afterBurner.Stop (true);
        mesh.SetActive (false);
        yield return new WaitForSeconds (7f);
        PoolManager.ins.ReturnObjToPool (d.prefab, this);
    }
}
