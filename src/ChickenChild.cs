/*
 * A chick that hugs its partner. If the partner is in Action2 and not already hugging, a tap plays
 * Action2 here too, marks this chick as hugging for 1.2 seconds and returns true. If this chick's
 * own Action2 is playing, the tap does nothing and returns false; otherwise normal random
 * selection runs. canBeHit starts true, and SetCanBeHit sets it from an integer, where only 1
 * means true.
 */
using UnityEngine;

public class ChickenChild : Animal
{
    [SerializeField]
    private ChickenChild anotherChicken;

    /// <summary>
    /// if chickens both trying to hug then not shake
    /// </summary>
    public bool isHugEnable;
    
    void Start()
    {
         canBeHit = true;
    }

    public override bool StartAction()
    {
        var can = false;
        var myRun = isAnimRunning("Action2");
        var anotherRun = anotherChicken.isAnimRunning("Action2");

        if (myRun)
        {
            
        }
        else if (anotherRun == true && anotherChicken.isHugEnable == false)
        {
            can = true;
            RunAnimation("Action2");
            if (!IsIdleRunning())
            {
                myAnimator.SetTrigger("Idle");
            }
            isHugEnable = true;
            CancelInvoke("HugDisable");
            Invoke("HugDisable", 1.2f);
        }
        else
        {
            can = base.StartAction();
        }

        return can;
    }
    

    public bool canBeHit
    {
        get;
        protected set;
    }

    void SetCanBeHit(int canBeHit)
    {
        this.canBeHit = canBeHit == 1;
    }

    void HugDisable()
    {
        isHugEnable = false;
    }


}
