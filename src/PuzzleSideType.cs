// The kind of a puzzle piece's side; PuzzleLevel compares it as an int (9 there means unknown).
public enum PuzzleSideType
{
    Flat = 0
}
