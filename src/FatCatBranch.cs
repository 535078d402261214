/*
 * Adds no behaviour to Animal and only declares a private SmallCat field.
 */
using UnityEngine;

public class FatCatBranch : Animal
{
    SmallCat smallCat;
}
