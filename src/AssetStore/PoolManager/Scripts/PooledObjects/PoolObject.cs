/*
 * Returns each enabled object to the pool through PoolManager.ins after delayToPool seconds.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour
{
    public float delayToPool;
    private Transform tr;
    private void Awake()
    {
        tr = transform;
    }

    void OnEnable()
    {
        // Runs on each enable, so every reuse of the object restarts the timer.
        Invoke("ReturnToPool", delayToPool);
    }

    private void ReturnToPool()
    {
        PoolManager.ins.ReturnObjToPool(tr);
    }
}
