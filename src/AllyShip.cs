/*
 * Enemy subclass that registers itself as an ally on Start, spawns the model named by TankType,
 * and puts it on the Ally layer.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;

public class AllyShip : Enemy
{
    protected override void Start()
    {
        EventManager.RegisterAlly(transform);
        SpawnShip(TankType.ToString());
    }

    protected override void SetShipLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Ally"));
    }
}
