/*
 * Registers this perch, with its landing angle and linked animal, in the current level's butterfly
 * point list at start.
 */
using UnityEngine;

public class BaterflyPoint : MonoBehaviour {
    public float angle;
    public Animal scaredAnimal;

    void Start()
    {
        if (Singleton<GameController>.Instance.level != null)
        {
            Singleton<GameController>.Instance.level.buterflyPoints.Add(this);
        }
    }
}
