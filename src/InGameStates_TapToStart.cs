/*
 * Animator state behaviour whose state-exit callback is overridden with an empty body.
 */
using UnityEngine;

public class InGameStates_TapToStart : StateMachineBehaviour {
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{

	}
}
