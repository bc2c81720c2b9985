using UnityEngine;

/// <summary>
/// 물. 트리거 콜라이더의 윗면이 수면이다.
/// Controllable이 들어오고 나가면 EnterToWater / ExitFromWater를 보낸다.
/// </summary>
public class Water : MonoBehaviour {
    // 수중에서 켜지는 화면 효과.
    [SerializeField] GameObject go_underwater;
    // 물보라 (풀에서 꺼냄).
    [SerializeField] Transform[] p_splashes;

    Collider col;

    public float surfacePosY {
        get { return col.bounds.max.y; }
    }

    void Awake() {
        col = GetComponent<Collider>();
    }

    void OnTriggerEnter(Collider other) {
        if (other.GetComponent<Controllable>() != null) {
            other.SendMessage("EnterToWater", this);
        }
    }

    void OnTriggerExit(Collider other) {
        if (other.GetComponent<Controllable>() != null) {
            other.SendMessage("ExitFromWater", this);
        }
    }

    public void ToggleUnderwater(bool _isOn) {
        go_underwater.SetActive(_isOn);
    }

    public void MakeSplash(Vector3 _pos, int _idx) {
        PoolManager.ins.GetObjectFromPool(p_splashes[_idx], new Vector3(_pos.x, surfacePosY, _pos.z), Quaternion.identity);
    }
}
