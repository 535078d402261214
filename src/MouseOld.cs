/*
 * Implements a hold-to-charge jump. StartAction starts charging, and Update raises a 0–1 charge
 * that drives the Blend parameter and lifts the small mouse along a curve. EndAction schedules
 * Jump 0.05 s later, which launches the small mouse using the charge as height factor. After
 * release, the charge drains and the small mouse settles back.
 */
using UnityEngine;

public class MouseOld : Animal
{
    [SerializeField]
    private MouseSmall smallMouse;
    [SerializeField]
    private AnimationCurve childHTapHoldCurve;
    [SerializeField]
    private AnimationCurve childJumpCurve;
    [SerializeField]
    private float maxHoldTime = 3;
    [SerializeField]
    private float holdMultiplierSpeed = 3;
    private float time;
    bool prepareToJump = false;
    private float normilizeTime;

    private float additionalJumpH;
    private float fixSmallMouseY;
    private float jumpTime = 0;

    void Start()
    {
        // The small mouse's starting y is the rest height that the charge and jump offsets are
        // added to.
        fixSmallMouseY = smallMouse.transform.position.y;
    }
    bool canRunJump = true;
    public override bool StartAction()
    {
        // A start is accepted when the mouse is idle with no charge left, or after the 1.25 s
        // cooldown. Otherwise it retries every 0.05 s through `tryToHold` until accepted or
        // EndAction cancels it.
        if ((IsIdleRunning() && normilizeTime == 0) || canRunJump)
        {
            canRunJump = false;
            CancelInvoke("setCanRunJump");
            Invoke("setCanRunJump", 1.25f);
            myAnimator.SetTrigger("useBlend");
            // Backdating the start slightly, and setting a nonzero charge, keeps the
            // idle-and-uncharged test false while charging.
            time = Time.realtimeSinceStartup - 0.0001f;
            prepareToJump = true;
            normilizeTime = 0.0001f;
            isJumpStart = true;
            CancelInvoke("tryToHold");
            return true;
        }
        else
        {
            Invoke("tryToHold", 0.05f);
        }

        return true;
    }

    void tryToHold()
    {
        StartAction();
    }

    void setCanRunJump()
    {
        canRunJump = true;
    }


    public override void EndAction()
    {
        CancelInvoke("tryToHold");
        base.EndAction();
        CancelInvoke("Jump");
        // Jump acts only if a charge was actually started. A release with no accepted start does
        // nothing.
        Invoke("Jump", 0.05f);
    }

    private bool isJumpStart = false;

    void Jump()
    {
        if (!isJumpStart)
        {
            return;
        }

        isJumpStart = false;
        jumpTime = 0;
        prepareToJump = false;
        myAnimator.speed = 1.0f;
        // The charge at release scales the jump height taken from `childJumpCurve`.
        additionalJumpH = normilizeTime;
        smallMouse.ClearJump();
        RunAnimation("Action1");
        smallMouse.RunAnimation("Action1");
        foreach (AdditionalAction item in additionalActions)
        {
            item.StartAction();
        }
    }

    void Update()
    {
        if (prepareToJump)
        {
            // Example: `holdMultiplierSpeed` 3 and a 0.5 s hold give ntime 1.5, which divided by
            // `maxHoldTime` 3 gives a charge of 0.5. A full charge takes one second.
            float ntime = holdMultiplierSpeed * (Time.realtimeSinceStartup - time);
            normilizeTime = Mathf.Clamp(ntime / maxHoldTime, 0, 1);
            myAnimator.SetFloat("Blend", normilizeTime);
            Vector3 pos = smallMouse.transform.position;
            pos.y = fixSmallMouseY + childHTapHoldCurve.Evaluate(normilizeTime);
            smallMouse.transform.position = pos;
        }
        else
        {
            Vector3 pos = smallMouse.transform.position;
            // Each frame the mouse eases back toward rest, then the jump curve offset is added on
            // top.
            pos.y = Mathf.Lerp(pos.y, fixSmallMouseY, 0.2f);
            jumpTime += Time.deltaTime;
            pos.y += additionalJumpH * childJumpCurve.Evaluate(jumpTime);
            smallMouse.transform.position = pos;

            // The charge drains by 0.05 per frame and stops at zero.
            normilizeTime -= 0.05f;
            if (normilizeTime < 0) normilizeTime = 0;
            myAnimator.SetFloat("Blend", normilizeTime);
        }
    }
}
