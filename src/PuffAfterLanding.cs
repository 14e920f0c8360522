/*
 * Plays a landing sound a set delay after the animator enters this state: player units play a
 * random "fall" sound, and other units get the game master's enemy-deployed sound.
 */
using System.Collections;
using Unitycoding.UIWidgets;
using UnityEngine;

public class PuffAfterLanding : StateMachineBehaviour
{
    public float waitTillSoundFall = 1f;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The coroutine runs on the parent UnitControl, because a StateMachineBehaviour is not a
        // MonoBehaviour and cannot start one itself.
        animator.GetComponentInParent<UnitControl>()
            .StartCoroutine(SoundFall(animator.GetComponentInParent<UnitControl>()));
    }

    IEnumerator SoundFall(UnitControl unit)
    {
        yield return new WaitForSeconds(waitTillSoundFall);
        if (unit.primaryParty == "player")
        {
            unit.PlayRandomSound("fall");
        }
        else
        {
            GameMaster.getInstance().PlayEnemyDeployedSound(unit);

        }
        yield return null;
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
