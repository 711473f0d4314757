/*
 * Finishes the death at once by calling Complete, with no further steps.
 */
using UnityEngine;

public class GroundDeath : Death
{
    public string DestroyedBuildingPrefab;

    protected override void DoDeath()
    {
        Complete();
    }
}
