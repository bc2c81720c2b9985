/*
 * On entering its animator state, sends a configurable height value to the animated object through
 * SendMessage.
 */
using UnityEngine;

public class SetHeight : StateMachineBehaviour
{
    public float height = 1.8f;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Without a receiver option, Unity logs an error if no component on the animator's object
        // has a SetHeight method.
        animator.SendMessage("SetHeight", height);
    }
}
