using Host;
using UnityEngine;

static partial class Kit
{
	/// <summary>The match's GameManager once the local controllable has spawned (disabled: its own match start is not under test).</summary>
	public static GameManager HudLocalCtrl(Controllable localCtrl)
	{
		var gm = Build.Go("GameManager").AddComponent<GameManager>();
		// Disabled right away: Unity skips Start on a disabled component, so no match start runs.
		gm.enabled = false;
		gm.localCtrl = localCtrl;
		return gm;
	}
}
