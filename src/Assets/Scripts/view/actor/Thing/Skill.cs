/*
 * A SlotItem that runs a list of effect entries on use and then blocks reuse until its cooldown
 * ends. Init sets the cooldown maximum from the stat's r.i value. Use activates the object, starts
 * the countdown and calls Use on every entry. The countdown writes the time left into coolTime.c
 * every 0.1 s. At the end it deactivates the object and clears the block. PlayAnimation is the
 * only nested entry type whose Use does something; the others inherit Base's empty Use.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using FullInspector;

public class Skill : SlotItem
{
    [InspectorDivider, InspectorMargin(10), InspectorHeader("Skill")]
    public Base[] skills;
    public List<Thing.Type> requiredThingTypes;

	StatS coolTime;
	[HideInInspector]
	public bool isCoolTimeEnd = true;

	public override SlotItem InitInstance (Controllable _ctrl, SlotItemS _s)
	{
		base.InitInstance (_ctrl, _s);
		coolTime = StatStatic.Get (s.stats, StatType.CoolTime);
		coolTime.m = coolTime.r.i;
		return this;
	}

	public override SlotItem Use (Controllable _ctrl, bool _isOn = true, Actor _to = null, int _idx = 0)
	{
		// isCoolTimeEnd stays false for the whole countdown, so repeated uses are ignored until it
		// finishes.
		if (!isCoolTimeEnd)
			return this;

		gameObject.SetActive (true);
		StartCoroutine (IEnum_checkCoolTime ());
		for (int i = 0; i < skills.Length; i++)
			skills [i].Use (_ctrl, _isOn, _to);

		return this;
	}

	protected IEnumerator IEnum_checkCoolTime ()
	{
		isCoolTimeEnd = false;
		// Example: with m = 0.35, t steps to 0.25, 0.15, 0.05 and then about -0.05. That takes
		// four waits of roughly 0.4 s, and coolTime.c ends slightly below zero.
		float t = coolTime.m;
		while (t > 0) {
			t -= .1f;
			coolTime.c = t;
			yield return new WaitForSeconds (.1f);
		}
		gameObject.SetActive (false);
		isCoolTimeEnd = true;
	}

	public abstract class Base{
		public Skill skill;

		public virtual void Use (Controllable _ctrl, bool isOn, Actor to = null)
		{
            
		}
	}
	public class StartBuff : Base{
		public Buff buff;
	}
	public class OnPlace : Base{
		public GameObject instance;

		public Vector3 pos;
		public Quaternion rot;

        public float interval;
        public int leftCnt;
    }
    public class OnPlaceLocal : Base
    {
        public GameObject instance;

        public Vector3 pos;
        public Quaternion rot;

        public float interval;
        public int leftCnt;
    }

    public class FollowParent : Base{
		public GameObject instance;
		public Vector3 pos;
		public Quaternion rot;
	}
	public class PlayAnimation : Base{
		public string ani;

		public override void Use (Controllable _ctrl, bool isOn, Actor to = null)
		{
			// Cross-fades to the named state over 0.01 s on the user's animator.
			_ctrl.anim.CrossFade (ani, .01f);
		}
	}
	public class DoSomething : Base{
		public UnityEngine.Events.UnityEvent act;
	}
}
