using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 탈것 계기판. 속도, 가속, 가장 가까운 위협까지의 거리.
/// </summary>
public class UiRideHud : MonoBehaviour {
    public Text txt_speed;
    public Text txt_accel;
    public Text txt_threatDist;
}
