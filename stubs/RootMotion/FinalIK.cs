// Stand-in for RootMotion Final IK's CCDIK, headless: the solver holds its IK target and counts its updates
// (posing the bones is rendering, so nothing is posed).
using UnityEngine;

namespace RootMotion.FinalIK
{
	public abstract class IKSolver
	{
		public Vector3 IKPosition;
		public float IKPositionWeight = 1f;
		public int updateCount;
		public Vector3 solvedIKPosition;
		public void SetIKPosition(Vector3 position) { IKPosition = position; }
		public Vector3 GetIKPosition() { return IKPosition; }
		public void Update() { updateCount++; solvedIKPosition = IKPosition; }
	}

	[System.Serializable] public class IKSolverCCD : IKSolver { }

	public class CCDIK : MonoBehaviour
	{
		public IKSolverCCD solver = new IKSolverCCD();
	}
}
