/*
 * Groups effect prefabs and a sound per event; Destroy asks PoolManager for one instance of each
 * destroy prefab, all at the same position and rotation.
 */
using UnityEngine;

[System.Serializable]
public class HitEffect {
    public Transform[] prefabs;
    public AudioClip sound;
}

public class HitEffectCtrl : MonoBehaviour {

    public HitEffect hit;
    public HitEffect explosion;
    public HitEffect destroy;

    /// <summary>
    /// 피격시.
    /// </summary>
    public void OnHit() {

    }

    public void OnExplosion() {

    }

    public void Destroy(Vector3 pos, Quaternion rot) {

        for (int i = 0; i < destroy.prefabs.Length; i++) {
            PoolManager.ins.GetObjectFromPool(destroy.prefabs[i], pos, rot);
        }
    }

}
