/*
 * Base for input sources. Subclasses fill move, look and the input-on flags in UpdateInput, which
 * receives the frame time, and Init holds setup such as screen metrics.
 */
using UnityEngine;

public abstract class JInput {

    [HideInInspector] public Vector2 move;
    [HideInInspector] public Vector2 look;

	[HideInInspector] public bool isMoveInputOn;
	[HideInInspector] public bool isLookInputOn;

    public bool isMoveEnable = true;
    public bool isLookEnable = true;

    [HideInInspector] public UiControl controller;

	public virtual void Init(){}
    public virtual void UpdateInput(float deltaT){}
}
