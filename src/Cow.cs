/*
 * Picks a reaction from where the registered elephants are: an elephant within 0.65 of headPoint
 * plays Idle2, one within 0.85 of tailPoint plays Action2, and otherwise the base random animation
 * runs. isLastWasHead and isLastWasTail stop the head or tail reaction from repeating on
 * consecutive taps, and the base path clears both. The Leave methods ask every registered elephant
 * to fly away.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cow : Animal 
{

    public Dictionary<Animal, ElephanFlyMove> elephans = new Dictionary<Animal,ElephanFlyMove>();

    public Vector2 headPoint = new Vector2(-1.2f, 0.175f);
    public Vector2 tailPoint = new Vector2(1.35f, 0.4f);


    int prevAnim = -1;

    void Start()
    {
       
        
    }


    bool isLastWasTail;
    bool isLastWasHead;

    public override bool StartAction()
    {
        var canPlay = false;
        var animID = 3;
        foreach (var item in elephans)
        {
            var pos = (Vector2)item.Value.transform.position;
            if (!isLastWasHead)
            {
                if ((pos - headPoint).magnitude < 0.65f)
                {
                    animID = 1;
                    break;
                }
            }

            if (!isLastWasTail)
            {
                if ((pos - tailPoint).magnitude < 0.85f)
                {
                    animID = 2;
                    break;
                }
            }

            
            // Reached only when this elephant matched neither zone; the loop ends with 3 unless a
            // match breaks out of it.
            animID = 3;
        }
        
        if (animID == prevAnim)
            animID = 3;

        prevAnim = -animID;

        if (animID == 3)
        {
            canPlay = base.StartAction();

            isLastWasTail = false;
            isLastWasHead = false;
        }
        else if (animID == 2)
        {
            canPlay = true;
            isLastWasTail = true;
            isLastWasHead = false;
            RunAnimation("Action2");
            // Queues Idle behind the special animation unless the cow is already in or heading to
            // idle.
            if (!IsIdleRunning())
            {
                myAnimator.SetTrigger("Idle");
            }
        }
        else if (animID == 1)
        {
            canPlay = true;
            isLastWasHead = true;
            isLastWasTail = false;
            RunAnimation("Idle2");
            if (!IsIdleRunning())
            {
                myAnimator.SetTrigger("Idle");
            }
        }


        return canPlay;
    }

    public void LeaveHeadCowZone()
    {
        foreach (var item in elephans)
        {
            item.Value.TryToFlyAway(true);
        }
    }

    public void LeaveTailCowZone()
    {
        foreach (var item in elephans)
        {
            item.Value.TryToFlyAway(false);
        }
    }

    
}
