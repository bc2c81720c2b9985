/*
 * On entering its animator state, writes the configured jump time into the animator's "tJump"
 * float parameter.
 */
using UnityEngine;

public class SetTJump : StateMachineBehaviour
{
    public float tJump;
    private float tJump_;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The value is copied at entry, so the parameter takes whatever tJump holds at that
        // moment.
        tJump_ = tJump;
        animator.SetFloat("tJump", tJump_);
    }
}
