/*
 * When the animator leaves this state, the unit in the parent hierarchy is switched to its dead
 * state.
 */
using UnityEngine;

public class Die : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.GetComponentInParent<UnitControl>().StateDead();
    }
}
