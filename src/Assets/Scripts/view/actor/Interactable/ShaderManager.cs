using UnityEngine;

/// <summary>
/// 셰이더 관리자. 씬에 하나 두고 ins로 쓴다.
/// </summary>
public class ShaderManager : MonoBehaviour {

	public static ShaderManager ins;

	void Awake () {
		ins = this;
	}
}
