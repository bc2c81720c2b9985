/*
 * Turns damage into a staged wreck: the objects in destroyedGos act as stages, from the last one
 * at full health down to the first. When health drops into a lower stage, the current stage object
 * is destroyed, the lower one is shown and three pooled debris pieces are thrown out for three
 * seconds. At zero health, the hit effect controller plays its destroy effect and the object is
 * removed through Photon when in a room, or locally otherwise.
 */
using System.Collections;
using UnityEngine;

public class Destroyable : Actor, IDestroyable
{
    [FullInspector.InspectorDivider]
    [FullInspector.InspectorHeader("Destroyable")]
    [FullInspector.InspectorMargin(10)]
    public Transform p_debris;
    public GameObject[] destroyedGos;
    int destroyedGoIdx;
    int lastDestroyedGoIdx;
    float destroySpan;
    float initHpR;
    [SerializeField]
    StatS _hp;
    protected HitEffectCtrl hitEfCtrl;
    protected override void Awake()
    {
        base.Awake();
        hitEfCtrl = GetComponent<HitEffectCtrl>();
        // The reciprocal of health at Awake, so _hp.c * initHpR is the fraction of health left.
        // Health must be set before Awake runs.
        initHpR = 1f / _hp.c;
        destroySpan = 1f / destroyedGos.Length;
        lastDestroyedGoIdx = destroyedGos.Length - 1;
    }
    IEnumerator IEnum_burstDebris()
    {
        Transform[] trs = new Transform[3];
        Rigidbody[] rgs = new Rigidbody[3];
        for (int i = 0; i < 3; i++)
        {
            // Each piece spawns one unit above this object and gets an upward-biased random
            // impulse and spin.
            trs[i] = PoolManager.ins.GetObjectFromPool(p_debris, tr.position + Vector3.up, Quaternion.identity);
            Transform t = trs[i];
            t.gameObject.SetActive(true);
            rgs[i] = t.GetComponent<Rigidbody>();
            Rigidbody rg = rgs[i];
            rg.isKinematic = false;
            rg.useGravity = true;
            rg.maxAngularVelocity = 50f;
            rg.AddForce((Random.insideUnitSphere + Vector3.up) * 7f, ForceMode.Impulse);
            rg.AddTorque(Random.insideUnitSphere * 50, ForceMode.Impulse);
        }
        yield return new WaitForSeconds(3f);
        // Velocities are zeroed before each piece goes back to the pool, so a reused piece starts
        // at rest.
        for (int i = 0; i < 3; i++)
        {
            rgs[i].velocity = Vector3.zero;
            rgs[i].angularVelocity = Vector3.zero;
            PoolManager.ins.ReturnObjToPool(trs[i]);
        }
    }
    #region Damage
    public void OnHit(DmgInfo d)
    {
        // Once health is at or below zero, further hits are ignored, so the destroy path runs only
        // once.
        if (_hp.c <= 0f)
        {
            return;
        }
        _hp.c -= d.dmg;
        if (d.from != null && d.from.IsLocal())
        {
            CrossHair.ins.ShowHitMark();
        }
        // For example, with 4 stages the span is 0.25. At 60 of 100 health, 0.6 / 0.25 = 2.4,
        // which rounds up to 3, giving index 2. At zero health the index is -1.
        destroyedGoIdx = Mathf.CeilToInt(_hp.c * initHpR / destroySpan) - 1;
        if (destroyedGoIdx < lastDestroyedGoIdx)
        {
            Destroy(destroyedGos[lastDestroyedGoIdx]);
            // Runs on the pool manager so the debris coroutine keeps going after this object is
            // destroyed.
            PoolManager.ins.StartCoroutine(IEnum_burstDebris());
            // An index of -1 means no stage is left to show.
            if (destroyedGoIdx >= 0)
            {
                destroyedGos[destroyedGoIdx].SetActive(true);
            }
        }
        lastDestroyedGoIdx = destroyedGoIdx;
        if (_hp.c > 0f)
        {
            return;
        }
        hitEfCtrl.Destroy(tr.position, tr.rotation);
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.Destroy(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    public void OnBlock(DmgInfo _d)
    {
    }
    #endregion
}
