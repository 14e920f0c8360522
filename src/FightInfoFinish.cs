/*
 * An animator state behaviour whose state-enter callback does nothing.
 */
using UnityEngine;

public class FightInfoFinish : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
