/*
 * A kind of Animal with no members of its own, so it behaves exactly as its base class does.
 */
using UnityEngine;

public class SmallCat : Animal
{
}
