/*
 * On entering its animator state, sets the character lookup's gameplay state to Gameplay, but only
 * when a lookup instance exists. The exit callback is empty.
 */
using UnityEngine;

namespace MIVATOR
{
    public class InGameStates_Gameplay : StateMachineBehaviour
    {
       override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

            if(UnitySingleton<CharacterLookup>.Instance != null){
                UnitySingleton<CharacterLookup>.Instance.GameplayState = CharacterLookup.GameplayStates.Gameplay;  
            }
        }

        override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {

        }
    }
}
