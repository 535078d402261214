using UnityEngine;

// A place an animal jumps or walks to (JumpPoints, JumpToPoint, MoveToPoints). blockedCount
// counts the animals standing on it or next to it; a blocked point is not picked.
public class JumpKeyPoint : MonoBehaviour
{
    public bool isScreenClamped;

    [SerializeField]
    private bool isOutOfScreen;

    public bool IsOutOfScreen
    {
        get { return isOutOfScreen; }
    }

    public int blockedCount;

    public JumpKeyPoint[] neigbors = new JumpKeyPoint[0];

    public float zShift;
}
