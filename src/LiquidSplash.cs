/*
 * Randomizes the particle start rotation, 0 to 360 degrees, each time the splash is enabled.
 */
using UnityEngine;

public class LiquidSplash : MonoBehaviour {
    ParticleSystem ptc;

    void Awake() {
        ptc = GetComponent<ParticleSystem> ();
    }

    void OnEnable() {
        ptc.startRotation = Random.Range (0f, 360f);
    }
}
