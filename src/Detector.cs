/*
 * Base for periodic checks. ToggleUpdate starts a coroutine on a caller behaviour, which calls the
 * overridable UpdateCheck every updateInterval seconds while isOnUpdate holds. Turning it off
 * stops that coroutine on the same caller.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public abstract class Detector
{
    [HideInInspector]
    public Actor target;
    public Transform tr;
    public LayerMask lMask;
    protected Coroutine routine;
    protected MonoBehaviour caller;
    public string[] targetTags;
    public UnityEvent<Actor> e_detected;
    public UnityEvent<Actor> e_detectionLost;
    protected Actor lastDetectedActor;
    protected float t0_detecionLost;
    protected bool isOnUpdate;
    public float updateInterval = 1f;
    public float t_detecionLost = 3f;

    public virtual void ToggleUpdate(bool _isOn, MonoBehaviour _caller)
    {
        if (_isOn)
        {
            caller = _caller;
            routine = _caller.StartCoroutine(IEnum_update());
        }
        else if (routine != null)
        {
            // Stops on the stored caller, because a coroutine can only be stopped by the behaviour
            // that started it.
            caller.StopCoroutine(routine);
        }
    }

    public virtual void UpdateCheck()
    {
    }

    IEnumerator IEnum_update()
    {
        isOnUpdate = true;
        // The detection-lost countdown is reset each time the loop starts.
        t0_detecionLost = t_detecionLost;
        while (isOnUpdate)
        {
            UpdateCheck();
            yield return new WaitForSeconds(updateInterval);
        }
    }
}
