/*
 * Recycles prefab instances so that callers can reuse deactivated objects instead of creating new
 * ones. Two separate pools are kept: one keyed by Shot prefab reference and one keyed by transform
 * name. A Get call creates a key's queue and a child GameObject under the manager, named after the
 * prefab, to hold its instances. Return calls deactivate an instance and enqueue it. Every Return
 * overload except CheckAndReturnObjToPool indexes the dictionary directly, so the key must already
 * exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// PoolManages pooling system.
/// </summary>
public class PoolManager : MonoBehaviour
{

	public Dictionary<Shot, Queue<Shot>> shots;
    public Dictionary<string, Queue<Transform>> pools;
	/// <summary>
	/// Set to the latest instance that ran Awake, so it is null until some PoolManager has woken.
	/// </summary>
	public static PoolManager ins;
	private Transform tr;

	void Awake()
	{
		ins = this;
		tr = transform;
        shots = new Dictionary<Shot, Queue<Shot>>();
        pools = new Dictionary<string, Queue<Transform>>();
	}
		
	/// <summary>
	/// Gets the shot.
	/// </summary>
	/// <returns>The shot.</returns>
	/// <param name="prefab">Prefab.</param>
	/// <param name="pos">Position.</param>
	/// <param name="rot">Rotate.</param>
	public Shot GetShot (Shot prefab, Vector3 pos, Quaternion rot)
	{
		if (shots.ContainsKey (prefab))
		{
			Queue<Shot> q = shots[prefab];
			if (q.Count > 0)
			{
				// A queued shot keeps its old parent and name, so only its pose is restored before
				// it is reactivated.
				Shot shot = q.Dequeue ();
				shot.tr.position = pos;
				shot.tr.rotation = rot;
				shot.gameObject.SetActive (true);
				return shot;
			} else
			{
				// The queue is empty, so a new instance is created. It joins the queue only when
				// it is returned.
				Shot sh = Instantiate (prefab.gameObject, pos, rot).GetComponent<Shot>();
				sh.name = prefab.name;
				// FindChild locates the group object by name, and that object was created when
				// this prefab was first requested.
				sh.tr.SetParent (tr.FindChild (prefab.name));
				return sh;
			}
		} else
		{
			Transform poolParent = new GameObject(prefab.name).transform;
			poolParent.SetParent (tr);
			Shot shot = Instantiate (prefab.gameObject, pos, rot).GetComponent<Shot>();
			shot.name = prefab.name;
			shot.tr.SetParent (poolParent);
			// The queue starts empty because the first instance goes straight to the caller.
			shots.Add (prefab, new Queue<Shot>());
			return shot;
		}
	}

    public Transform GetObjectFromPool(Transform prefabTr, Vector3 pos, Quaternion rot)
    {
        if (pools.ContainsKey(prefabTr.name))
        {
            Queue<Transform> q = pools[prefabTr.name];
            if (q.Count > 0)
            {
                Transform t = q.Dequeue();
                t.position = pos;
                t.rotation = rot;
                t.gameObject.SetActive(true);
                return t;
            }
            else
            {
                Transform instance = Instantiate(prefabTr.gameObject, pos, rot).transform;
                // Naming the instance after the prefab drops Unity's "(Clone)" suffix, so
                // ReturnObjToPool can later use the instance's own name as the pool key.
                instance.name = prefabTr.name;
                instance.SetParent(tr.FindChild(prefabTr.name));
                return instance;
            }
        }
        else
        {
            Transform poolParent = new GameObject(prefabTr.name).transform;
            poolParent.SetParent(tr);
            Transform instance = Instantiate(prefabTr.gameObject, pos, rot).transform;
            instance.name = prefabTr.name;
            instance.SetParent(tr.FindChild(prefabTr.name));
            pools.Add(prefabTr.name, new Queue<Transform>());
            return instance;

        }
    }
		
	/// <summary>
	/// Returns the object to pool.
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	/// <param name="instance">Instance.</param>
	public void ReturnObjToPool(Shot prefab, Shot instance)
	{
		instance.gameObject.SetActive (false);
		// Throws KeyNotFoundException if this prefab was never passed to GetShot.
		shots [prefab].Enqueue (instance);
	}

    public void ReturnObjToPool(Transform _tr)
    {
        pools[_tr.name].Enqueue(_tr);
        _tr.gameObject.SetActive(false);
    }
    /// <summary>
    /// Checks the and return object to pool.
    /// </summary>
    /// <param name="_tr">Tr.</param>
    public void CheckAndReturnObjToPool(Transform _tr)
    {
        // Accepts objects that never came from GetObjectFromPool, for example objects placed
        // directly in the scene, by creating their pool and group on demand.
        if (!pools.ContainsKey(_tr.name))
        {
            Transform t = new GameObject(_tr.name).transform;
            t.SetParent(tr);
            t.name = _tr.name;
            _tr.SetParent(t);
            pools.Add(_tr.name, new Queue<Transform>());
        }
        // Moves the object under its group unless it is already parented to an object with its own
        // name.
        if (_tr.parent == null || _tr.parent.name != _tr.name)
        {
            _tr.parent = tr.FindChild(_tr.name);
        }
        pools[_tr.name].Enqueue(_tr);
        _tr.gameObject.SetActive(false);
    }

    public void ReturnObjToPool(Transform _prefab, Transform _ins)
    {
        pools[_prefab.name].Enqueue(_ins);
        _ins.gameObject.SetActive(false);
    }

    /// <summary>
    /// parentName only chooses the parent, and the queue is still looked up by _tr.name.
    /// </summary>
    public void ReturnObjToPool(Transform _tr, string parentName)
    {
        _tr.SetParent(tr.FindChild(parentName));
        pools[_tr.name].Enqueue(_tr);
        _tr.gameObject.SetActive(false);
    }

}
