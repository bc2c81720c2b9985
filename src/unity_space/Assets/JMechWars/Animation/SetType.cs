/*
 * When its animator state exits, waits a short delay and then sets the animator's type integer and
 * fires the checkType trigger. Each exit replaces the previous pending call.
 */
using UnityEngine;

public class SetType : StateMachineBehaviour
{
    public int type;
    int ltId;

    [SerializeField] private float delay = 0.5f;
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Cancels the call scheduled by an earlier exit, so only one pending type change exists at
        // a time.
        LeanTween.cancel(ltId);

        // The ID is kept so that the next exit can cancel this call before it fires.
        ltId = LeanTween.delayedCall(delay, () =>
        {
            animator.SetInteger(AnimParam.type, type);
            animator.SetTrigger(AnimParam.checkType);
        }).uniqueId;
    }
}
