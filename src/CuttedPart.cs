/*
 * A PuzzlePart whose Awake and CalculateUV overrides do nothing.
 */
using UnityEngine;

public class CuttedPart : PuzzlePart
{
    void Awake()
    {

    }

    public override void CalculateUV(Vector2 gridSize, Vector2 gridPos, float border)
    {
    }
}
