using System.Collections.Generic;
using UnityEngine;

// The pond's fish: each fish adds itself, and a scare is passed on to every one of them.
public class FishPool : MonoBehaviour
{
    private List<Fish> fishes = new List<Fish>();

    public void AddFishToPool(Fish fish)
    {
        fishes.Add(fish);
    }

    public void TryToScaredOtherFishes(Vector2 pos, float involveDst, float saveDst, bool ignoreY = false)
    {
        foreach (Fish fish in fishes)
            fish.TryToScaredFish(pos, involveDst, saveDst, ignoreY);
    }
}
