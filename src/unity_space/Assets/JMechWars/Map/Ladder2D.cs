/*
 * Notifies any 2D collider entering or leaving this trigger by message, passing this ladder; a
 * collider with no handler ignores it.
 */
using UnityEngine;

public class Ladder2D : MonoBehaviour {
    public Transform downPoint;
    public Transform upPoint;

    void OnTriggerEnter2D(Collider2D collision) {
        collision.SendMessage("OnLadderEnter", this, SendMessageOptions.DontRequireReceiver);
    }

    void OnTriggerExit2D(Collider2D collision) {
        collision.SendMessage("OnLadderExit", this, SendMessageOptions.DontRequireReceiver);
    }
}
