/*
 * Feeds its Controllable zero movement and zero look input on each physics step, and when
 * checkEnemy is set, Start launches a one-second polling coroutine.
 */
using UnityEngine;
using FullInspector;
using System.Collections;

public class AiBase : MonoBehaviour {
	public Controllable ctrl;
	public bool checkEnemy;
	public Actor target;

	void Start () {
		if(checkEnemy)
            StartCoroutine("IEnum_checkEnemy");
	}

	IEnumerator IEnum_checkEnemy() {
		while (true) {
			yield return new WaitForSeconds (1f);
		}
	}

    void FixedUpdate() {
        if (ctrl)
            ctrl.ApplyInput (Vector3.zero, Vector3.zero, Time.fixedDeltaTime);
    }

	
}
