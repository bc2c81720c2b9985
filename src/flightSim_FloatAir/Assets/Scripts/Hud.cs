/*
 * Holds one public UI Text reference for other code to set.
 */
using UnityEngine;
using UnityEngine.UI;

public class Hud : MonoBehaviour {
	public Text txt_speed;
}
