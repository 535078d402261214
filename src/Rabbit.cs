/*
 * Refuses to act while the animator is blending. If the carrot is playing Action1, sends it to
 * Idle, advances its grab and clears `isRunWithRelatedAnim` before running the base action.
 */
using UnityEngine;

public class Rabbit : Animal
{
    [SerializeField]
    private Carrot carrot;

    public override bool StartAction()
    {
        if (myAnimator.GetCurrentAnimatorClipInfo(0).Length > 1 || myAnimator.GetNextAnimatorClipInfo(0).Length > 0)
        {
            return false;
        }
        if (carrot.isAnimRunning("Action1"))
        {
            isRunWithRelatedAnim = false;
            carrot.RunAnimation("Idle");
            carrot.ActivateNextGrab();
        }
        return base.StartAction();
    }
}
