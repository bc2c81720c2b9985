/*
 * Poses vehicle parts from the move input of a LocalInput on the same object. Each part is turned
 * about its own axis by an angle weighted from the input's two components, at most once per
 * updateInterval.
 */
using System;
using UnityEngine;

public class VehiclePartsControl : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer>
{
    [Serializable]
    public class Part
    {
        public Transform tr;
        public Vector2 inputMag;
        public Vector3 rotateAxis;
        [HideInInspector]
        public Quaternion initLocRot;
    }
    float t;
    LocalInput input;
    public float updateInterval = 0.05f;
    public Part[] parts;
    [SerializeField]
    AudioSource as_engine;
    [SerializeField]
    AudioSource as_wind;
    [SerializeField]
    ParticleSystem[] ptc_boosts;
    [SerializeField]
    TrailRenderer[] trails;

    protected override void Awake()
    {
        base.Awake();
        input = GetComponent<LocalInput>();
        for (int i = 0; i < parts.Length; i++)
        {
            // The rest rotation is captured once, so later poses are built from it instead of
            // adding up.
            parts[i].initLocRot = parts[i].tr.localRotation;
        }
    }
    public void ToggleMovingEffect(bool _isOn)
    {
        for (int i = 0; i < ptc_boosts.Length; i++)
        {
            ptc_boosts[i].gameObject.SetActive(_isOn);
        }
        for (int i = 0; i < trails.Length; i++)
        {
            trails[i].gameObject.SetActive(_isOn);
        }
    }
    void Update()
    {
        t += Time.deltaTime;
        if (t < updateInterval)
        {
            return;
        }
        // Resetting to zero discards any overshoot beyond updateInterval.
        t = 0;
        Vector2 mag = input.curInput.move;
        for (int i = 0; i < parts.Length; i++)
        {
            Part part = parts[i];
            // For example, move (0.5, 1) with inputMag (20, 10) gives 0.5*20 + 1*10 = 20 degrees.
            float rotateValue = mag.x * part.inputMag.x + mag.y * part.inputMag.y;
            part.tr.localRotation = part.initLocRot * Quaternion.AngleAxis(rotateValue, part.rotateAxis);
        }
    }
}
