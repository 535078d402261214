/*
 * StartAction skips random selection: it always plays Action1 here and on the linked rabbit,
 * starts the additional actions and reports success. After 0.1 seconds, RabbitCheck restarts the
 * rabbit's Action1 if it is not playing.
 */
using UnityEngine;

public class Carrot: Animal
{
    [SerializeField] private Animal rabbit;
    private Animator rabbitAnimator;

    public override bool StartAction()
    {
        RunAnimation("Action1");
        rabbit.RunAnimation("Action1");
        rabbitAnimator = rabbit.GetComponent<Animator>();
        Invoke("RabbitCheck", 0.1f);
        rabbitAnimator.ResetTrigger("Idle");
        foreach (var action in additionalActions)
            action.StartAction();

        return true;
    }

    public void ActivateNextGrab() {

    }


    void RabbitCheck()
    {
        if (!rabbit.isAnimRunning("Action1"))
        {
            rabbit.RunAnimation("Action1");
        }
    }
}
