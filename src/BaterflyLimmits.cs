/*
 * Copies the inspector-set vertical range into the current level's butterfly limits at start, if a
 * level exists.
 */
using UnityEngine;

public class BaterflyLimmits : MonoBehaviour {
    public Vector2 limmit;
    void Start()
    {
        if (Singleton<GameController>.Instance.level != null)
        {
            Singleton<GameController>.Instance.level.buterflyLimmits = limmit;
        }
    }
}
