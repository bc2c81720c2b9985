using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 애니메이터 스테이트 이름 -> 해시.
/// 스킬 등에서 이름으로 CrossFade 할 스테이트들을 Awake에서 해시로 만들어 둔다.
/// </summary>
public class AniManager : MonoBehaviour {
    public static AniManager ins;

    public List<string> stateNames = new List<string>() { "Humanoid_Roll" };

    [HideInInspector]
    public Dictionary<string, int> states;

    void Awake() {
        ins = this;

        states = new Dictionary<string, int>();
        for(int i = 0; i < stateNames.Count; i++) {
            states[stateNames[i]] = Animator.StringToHash(stateNames[i]);
        }
    }
}
