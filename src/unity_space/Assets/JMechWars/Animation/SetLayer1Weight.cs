/*
 * Animator state behaviour that, on entering a state, sets the spine look factor and then eases
 * the weight of layer 1 toward a target picked from the integer type parameter: 0 goes to 0, 1 or
 * 2 go to 1, any other value goes to targetWeight.
 */
using UnityEngine;

public class SetLayer1Weight : StateMachineBehaviour
{
    public float targetWeight;
    /// <summary>
    /// A negative value turns the override off; zero or more replaces the type-based target in
    /// every branch.
    /// </summary>
    public float forceLayerWeight0 = -1;
    public float spineLookFactor;
    public float tDamp = 1f;

    float weight;
    int type;
    float t;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        weight = animator.GetLayerWeight(1);

        animator.SetFloat(AnimParam.spineLookFactor, spineLookFactor);
        t = 0;
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (t > 1)
            return;

        // With tDamp 1, t passes 1 after about one second, and from then on updates leave the
        // weight alone.
        t += Time.deltaTime * tDamp;

        type = animator.GetInteger(AnimParam.type);
        if (type == 0)
        {
            if (forceLayerWeight0 >= 0)
                weight = Mathf.Lerp(weight, forceLayerWeight0, t);
            else
                weight = Mathf.Lerp(weight, 0, t);
        }
        else if (type == 1 || type == 2)
        {
            if (forceLayerWeight0 >= 0)
                weight = Mathf.Lerp(weight, forceLayerWeight0, t);
            else
                weight = Mathf.Lerp(weight, 1, t);
        }
        else
        {
            if (forceLayerWeight0 >= 0)
                weight = Mathf.Lerp(weight, forceLayerWeight0, t);
            else
                weight = Mathf.Lerp(weight, targetWeight, t);
        }

        animator.SetLayerWeight(1, weight);
    }
}
