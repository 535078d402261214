/*
 * Turns a press and hold into a charged animation. StartAction begins charging when the post-hit
 * delay is over and either the animal is idle with no charge left or forced blend is on and the
 * 1.25 s cooldown has passed; otherwise it retries every 0.05 s. While held, Update sets the blend
 * parameter from real elapsed time times holdMultiplierSpeed, clamped to 0..1. EndAction schedules
 * Jump 0.05 s later, which stores the charge in holdPower, plays the release animation and blocks
 * new presses for nextHitTreshold seconds. After release, the blend value falls by 0.05 per frame.
 */
using UnityEngine;

public class PressHoldAnim : AdditionalAction
{
    public float holdPower
    {
        get;
        protected set;
    }

    [SerializeField]
    Animal animal;

    [SerializeField]
    Animator myAnimator;

    float maxHoldTime = 1f;
    [SerializeField]
    float holdMultiplierSpeed = 3;

    [SerializeField]
    bool useForceBlend = false;

    float time;

    bool canRunJump = true;

    [SerializeField]
    string useBlendBundle = "useBlend";

    [SerializeField]
    string unholdActionBundle = "Action1";

    [SerializeField]
    string holdBlendAnimBundle = "Blend";

    [SerializeField]
    float nextHitTreshold = 0.1f;

    bool isNextHitAllowed = true;

    public override void StartAction()
    {
        if (((animal.IsIdleRunning() && normilizeTime == 0) || (canRunJump && useForceBlend)) && isNextHitAllowed)
        {
            holdPower = 0;

            canRunJump = false;

            CancelInvoke("setCanRunJump");
            Invoke("setCanRunJump", 1.25f);

            animal.ClearAllTrigers();
            myAnimator.SetTrigger(useBlendBundle);

            // Pulling the start back slightly makes the elapsed time nonzero at once. Setting
            // normilizeTime above zero blocks the idle branch of the start check until the value
            // decays back to 0.
            time = Time.realtimeSinceStartup - 0.0001f;

            prepareToJump = true;
            normilizeTime = 0.0001f;

            isJumpStart = true;

            CancelInvoke("tryToHold");
        }
        else
        {
            Invoke("tryToHold", 0.05f);
        }
    }

    void tryToHold()
    {
        StartAction();
    }

    void setCanRunJump()
    {
        canRunJump = true;
    }

    void setNextHitAllowed()
    {
        isNextHitAllowed = true;
    }

    public override void EndAction()
    {
        // Ending the press also cancels any pending start retries.
        CancelInvoke("tryToHold");
        base.EndAction();
        CancelInvoke("Jump");
        Invoke("Jump", 0.05f);
    }

    float normilizeTime;

    bool isJumpStart;

    bool prepareToJump;
    void Jump()
    {
        // Jump does nothing unless a charge was actually started, so a release without a
        // successful start plays no animation.
        if (!isJumpStart)
        {
            return;
        }

        isNextHitAllowed = false;
        CancelInvoke("setNextHitAllowed");
        Invoke("setNextHitAllowed", nextHitTreshold);

        holdPower = normilizeTime;

        isJumpStart = false;

        prepareToJump = false;
        myAnimator.speed = 1;
        animal.RunAnimation(unholdActionBundle);
    }

    void Update()
    {
        if (prepareToJump)
        {
            // With holdMultiplierSpeed 3, a 0.2 s hold gives 0.6, and the charge is full after 1/3
            // s.
            float heldTime = holdMultiplierSpeed * (Time.realtimeSinceStartup - time);
            normilizeTime = Mathf.Clamp(heldTime / maxHoldTime, 0, 1);
            myAnimator.SetFloat(holdBlendAnimBundle, normilizeTime);
        }
        else
        {
            // From full charge it takes 20 frames to reach 0, which the idle start condition
            // requires.
            normilizeTime -= 0.05f;
            if (normilizeTime < 0)
            {
                normilizeTime = 0;
            }
            myAnimator.SetFloat(holdBlendAnimBundle, normilizeTime);
        }
    }
}
