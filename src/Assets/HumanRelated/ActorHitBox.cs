using UnityEngine;

/// <summary>
/// 액터의 랙돌 부위. 부위에 맞은 공격을 액터에게 넘긴다.
/// </summary>
public class ActorHitBox : MonoBehaviour {
    Actor actor;

    void Awake() {
        actor = GetComponentInParent<Actor>();
    }

    void OnHit(DmgInfo _d) {
        actor.SendMessage("OnHit", _d);
    }
}
