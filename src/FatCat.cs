/*
 * Unless the small cat is playing Action2, plays Action3 on both the fat cat and its branch, and
 * always reports the action as handled.
 */
using UnityEngine;

public class FatCat : Animal
{
    [SerializeField]
    private Animal branch;
    [SerializeField]
    private SmallCat smallCat;

    public override bool StartAction()
    {
        if (!smallCat.isAnimRunning("Action2"))
        {
            RunAnimation("Action3");
            branch.RunAnimation("Action3");
        }
        return true;
    }
}
