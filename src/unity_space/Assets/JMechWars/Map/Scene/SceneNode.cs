/*
 * Caches its own Transform in Awake for other code to read.
 */
using UnityEngine;

public class SceneNode : MonoBehaviour
{
    [HideInInspector] public Transform tr;

    void Awake() {
        tr = transform;
    }
}
