/*
 * Skips any animation and only starts each additional action, always reporting success.
 */
using UnityEngine;

public class NoAnimAnimal : Animal
{
    public override bool StartAction()
    {
        foreach (AdditionalAction item in additionalActions)
        {
            item.StartAction();
        }
        return true;
    }
}
