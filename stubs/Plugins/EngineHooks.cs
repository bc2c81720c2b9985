// Stand-in glue (not Unity API): the plug-ins' per-frame work and reset, run by the engine's frame loop after LateUpdate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void PluginsFrame()
		{
			PluginQueue.RunDue();
			LeanTween.Frame();
			PhotonNetwork.Frame();
			foreach (var u in Object.FindObjectsOfType<Dreamteck.Splines.SplineUser>())
				if (u.isActiveAndEnabled && u.spline) u.Tick();
		}

		static partial void PluginsReset()
		{
			PluginQueue.Clear();
			LeanTween.ResetAll();
			PhotonNetwork.ResetAll();
			AndroidInAppPurchaseManager.ResetAll();
			foreach (var r in PluginQueue.resetters) r();
		}
	}

	// Work a plug-in's service answers later: runs in the plug-ins' frame step of the frame after it was queued.
	internal static class PluginQueue
	{
		static List<(int frame, Action act)> jobs = new List<(int, Action)>();
		internal static readonly List<Action> resetters = new List<Action>();
		internal static void Later(Action act) { jobs.Add((Time.frameCount, act)); }
		internal static void Clear() { jobs.Clear(); }
		internal static void RunDue()
		{
			var due = jobs.FindAll(j => j.frame < Time.frameCount);
			jobs.RemoveAll(j => j.frame < Time.frameCount);
			foreach (var j in due) Guard(j.act);
		}
		internal static void Guard(Action act)
		{
			try { act(); }
			catch (Exception e) { Engine.Report(e is System.Reflection.TargetInvocationException t && t.InnerException != null ? t.InnerException : e); }
		}
	}
}
