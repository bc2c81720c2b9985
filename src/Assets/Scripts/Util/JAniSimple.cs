/*
 * Spins target every frame by rotateBy degrees per second. Multiplying on the right applies the
 * turn around the target's own axes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JAniSimple : MonoBehaviour
{
    [SerializeField]
    private Transform target;
    public Vector3 moveBy;
    public Vector3 rotateBy;
    public float time;

    IEnumerator Start()
    {
        while ( true )
        {
            target.rotation *= Quaternion.Euler( rotateBy * Time.deltaTime );

            yield return null;
        }
    }
}
