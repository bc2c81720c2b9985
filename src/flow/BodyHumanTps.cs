/*
 * Drives a humanoid model's presentation for its parent PawnHuman. After Activate supplies two
 * hand target transforms, LateUpdate bends both arms with CCDIK toward them and copies the
 * targets' rotations onto the hands. Other methods play randomly chosen hurt, death, shout and
 * footstep clips, switch skinned renderers, and pass gravity, kinematic, melee, empty-hand and
 * height changes to the pawn.
 */
using System;
using UnityEngine;

public class BodyHumanTps : Body
{
    [Serializable]
    public class Sound
    {
        public AudioSource aSourche_breath;
        public AudioClip underWater;
        public AudioClip swim;
        public AudioClip breathNormal;
        public AudioClip breathRun;
        public AudioClip breathExhaust;
        public AudioClip voiceSurprise;
        public AudioClip[] ac_hurts;
        public AudioClip[] ac_dies;
        public AudioClip[] ac_shouts;
    }
    public Sound sound;
    public AudioClip[] ac_footSteps;
    public AudioClip[] ac_footStepsOnWater;
    public Transform handL;
    public Transform handR;
    public Transform handLEquipRoot;
    public Transform handREquipRoot;
    [SerializeField]
    SkinnedMeshRenderer[] skins;
    [HideInInspector]
    public Transform handLikRoot;
    [HideInInspector]
    public Transform handRikRoot;
    PawnHuman human;
    Animator anim;
    AudioSource aSource;
    public RootMotion.FinalIK.CCDIK ccdIk;
    public RootMotion.FinalIK.CCDIK ccdIkHandL;
    [HideInInspector]
    public Transform tr;
    float t_lastStep;
    [HideInInspector]
    public bool isSkinOn;
    /// <summary>
    /// Caches the Animator from this object, and the PawnHuman and AudioSource from this object or
    /// its parents.
    /// </summary>
    void Awake()
    {
        anim = GetComponent<Animator>();
        human = GetComponentInParent<PawnHuman>();
        aSource = GetComponentInParent<AudioSource>();
        tr = transform;
    }
    public void Activate(Transform _handLikRoot, Transform _handRikRoot)
    {
        handRikRoot = _handRikRoot;
        handLikRoot = _handLikRoot;
    }
    void LateUpdate()
    {
        // Only the right root is checked because Activate sets both roots together; before
        // Activate is called, no IK runs.
        if (handRikRoot)
        {
            LateUpdateHandIks();
        }
    }
    /// <summary>
    /// This runs in LateUpdate, after the Animator has posed the bones, so the solvers adjust the
    /// animated pose. Hand rotations are set after solving so the hands match the target roots
    /// exactly.
    /// </summary>
    public void LateUpdateHandIks()
    {
        ccdIk.solver.SetIKPosition(handRikRoot.position);
        ccdIk.solver.Update();
        ccdIkHandL.solver.SetIKPosition(handLikRoot.position);
        ccdIkHandL.solver.Update();
        handR.rotation = handRikRoot.rotation;
        handL.rotation = handLikRoot.rotation;
    }
    public override void UpdateInput()
    {
        base.UpdateInput();
    }
    public void ToggleSkins(bool _isOn)
    {
        isSkinOn = _isOn;
        for (int i = 0; i < skins.Length; i++)
        {
            skins[i].enabled = _isOn;
        }
    }
    public void Shout(float _vol)
    {
        // Uses the pawn's own AudioSource with a volume from the caller, unlike the other clips.
        // Random.Range on ints excludes the upper bound, so every index it returns is valid.
        human.aSource.PlayOneShot(sound.ac_shouts[UnityEngine.Random.Range(0, sound.ac_shouts.Length)], _vol);
    }
    public void OnHit()
    {
        aSource.PlayOneShot(sound.ac_hurts[UnityEngine.Random.Range(0, sound.ac_hurts.Length)]);
    }
    public void OnDie()
    {
        aSource.PlayOneShot(sound.ac_dies[UnityEngine.Random.Range(0, sound.ac_dies.Length)]);
    }
    public void OnStep()
    {
        // Limits steps to one every 0.3 s. Events at 1.0 s and 1.2 s play a single clip, and a
        // third event at 1.35 s plays again.
        if (Time.time - t_lastStep > 0.3f)
        {
            if (human.water)
            {
                aSource.PlayOneShot(ac_footStepsOnWater[UnityEngine.Random.Range(0, ac_footStepsOnWater.Length)]);
            }
            else
            {
                aSource.PlayOneShot(ac_footSteps[UnityEngine.Random.Range(0, ac_footSteps.Length)]);
            }
            t_lastStep = Time.time;
        }
    }
    public void ToggleGravity(int _isOn)
    {
        // Any nonzero value means on.
        human.rg.useGravity = _isOn == 0 ? false : true;
    }
    public void ToggleKinematic(int _isOn)
    {
        human.rg.isKinematic = _isOn == 0 ? false : true;
    }
    public void ToggleIsOnJump(bool _isOn)
    {
    }
    public void ToggleEmptyHand(bool _isOn)
    {
        human.ToggleEmptyHand(_isOn);
    }
    public void ToggleMelee(int _isOn)
    {
        human.btnThings[0].GetComponent<WeaponHuman>().ToggleMelee(_isOn);
    }
    public void SetHeight(float _hegiht)
    {
        human.SetHeight(_hegiht);
    }
}
