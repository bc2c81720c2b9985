/*
 * Shows a gold amount in a child Text, punch-scaling the object on each update.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiGold : MonoBehaviour {

	public static UiGold ins;

	Text txt;

	void Awake() {
		txt = GetComponentInChildren<Text>();
		// Last instance to wake overwrites the static reference.
		ins = this;
	}


	public void UpdateUI( float _gold ) {

		LeanTween.scale( gameObject, Vector3.one * 1.5f, 0.5f ).setEasePunch();
		txt.text = _gold.ToString();
	}


	
}
