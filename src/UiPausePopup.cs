/*
 * Keeps the pause popup's on/off state behind a static instance; the no-argument Toggle flips the
 * state and passes it to the virtual overload for subclasses.
 */
using UnityEngine;

public class UiPausePopup : MonoBehaviour
{
	public static UiPausePopup ins;
	[HideInInspector]
	public bool isOn = false;

    protected virtual void Awake()
    {
        ins = this;
    }
	
	public virtual void Toggle()
	{
		isOn = !isOn;
		Toggle (isOn);
	}
	
	public virtual void Toggle(bool _isOn)
	{
		isOn =_isOn;
	}
}
