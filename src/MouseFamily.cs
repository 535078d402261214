/*
 * Refuses to act while the animator is blending, meaning more than one current clip or a next clip
 * is queued. Otherwise plays Action1 on itself and on `feoncy`, sets Idle triggers on both where
 * idle isn't running, and starts every additional action.
 */
using UnityEngine;

public class MouseFamily : Animal
{
    [SerializeField]
    private Animal feoncy;
    public override bool StartAction()
    {
        if (myAnimator.GetCurrentAnimatorClipInfo(0).Length > 1 || myAnimator.GetNextAnimatorClipInfo(0).Length > 0)
        {
            return false;
        }
        RunAnimation("Action1");
        feoncy.RunAnimation("Action1");
        if (!IsIdleRunning())
        {
            myAnimator.SetTrigger("Idle");
            if (!feoncy.IsIdleRunning())
            {
                feoncy.GetComponent<Animator>().SetTrigger("Idle");
            }
        }
        foreach (AdditionalAction item in additionalActions)
        {
            item.StartAction();
        }
        return true;
    }
}
