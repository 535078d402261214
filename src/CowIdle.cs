/*
 * After minFrames updates in a state, fires the nextIdle trigger at random and plays matching
 * audio if the animal is idling.
 */
using UnityEngine;

public class CowIdle : StateMachineBehaviour
{
    public string nextIdle = "Idle2";
    [SerializeField]
    int rndFactor = 300;
    [SerializeField]
    int minFrames = 100;

    int frames;

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The integer Random.Range excludes rndFactor, so the default gives a 1 in 300 chance per
        // update.
        if(++frames > minFrames)
            if (Random.Range(0, rndFactor) == 0)
            {
                frames = 0;
                animator.SetTrigger(nextIdle);
                var animal = animator.GetComponent<Animal>();
                if (animal != null && animal.IsIdleRunning())
                    animal.PlayAudio(nextIdle);
            }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        frames = 0;
    }
}
