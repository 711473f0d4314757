/*
 * Convoy enemy that spawns ConvoyTruck whatever ID is passed, passing -1 where Enemy passes the
 * Wheels layer.
 */
using UnityEngine;
using WelbeVel.Utility;

public class EnemyConvoy : EnemyTankAI
{
    protected override void SetShipLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Enemy"), -1);
    }

    public override void SpawnShip(string ID)
    {
        base.SpawnShip("ConvoyTruck");
    }
}
