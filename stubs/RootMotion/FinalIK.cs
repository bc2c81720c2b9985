// Stand-in for RootMotion Final IK's CCDIK, headless: the solver holds its IK target and counts its updates
// (posing the bones is rendering, so nothing is posed).
using UnityEngine;

namespace RootMotion.FinalIK
{
	public abstract class IKSolver
	{
		public Vector3 IKPosition;
		public int updateCount;
		public void SetIKPosition(Vector3 position) { IKPosition = position; }
		public void Update() { updateCount++; }
	}

	[System.Serializable] public class IKSolverCCD : IKSolver { }

	public class CCDIK : MonoBehaviour
	{
		public IKSolverCCD solver = new IKSolverCCD();
	}
}
