/*
 * Clears the Action3 and ActionFast3 triggers on state entry so they do not fire again.
 */
using UnityEngine;

public class TiggerAction3 : StateMachineBehaviour {
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
        animator.ResetTrigger("Action3");
        animator.ResetTrigger("ActionFast3");
	}
}
