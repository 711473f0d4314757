/*
 * Convoy variant of EnemyTankAI that registers as an ally and always spawns the "ConvoyTruck"
 * model, whatever ID is passed. It puts the model on the Ally layer and can append its transform
 * to the global ObjectivePositions list.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using WelbeVel.Utility;

public class AllyConvoy : EnemyTankAI
{
    public bool AddToGlobalObjectivePositions;


    protected override void InitializeShip(ShipObject obj)
    {
        base.InitializeShip(obj);

        // If the ship data is not EnemyShipData, the cast gives null and the speed and health
        // setup is skipped.
        shipData = obj.ShipData as EnemyShipData;

        if (shipData != null)
        {
            difficultyModifier = GetDifficultyModifier();
            setVehicleStats.PassVehicleSpeed(shipData.Speed);

            Health health = GetComponent<Health>();
            // Health is scaled by difficulty: 100 at a modifier of 1.5 gives 150.
            health.StartHealth = shipData.Health * difficultyModifier;

            health.ResetHealth();

            Debug.Log("Health: " + health.CurrentHealth);
        }

        if (AddToGlobalObjectivePositions)
        {
            var globalVar = GlobalVariables.Instance.GetVariable("ObjectivePositions");
            // This cast throws if the global variable is not a SharedTransformList.
            SharedTransformList transformList = (SharedTransformList)globalVar;

            transformList.Value.Add(this.transform);

            GlobalVariables.Instance.SetVariable("ObjectivePositions", transformList);
        }
    }

    public override void SpawnShip(string ID)
    {
        base.SpawnShip("ConvoyTruck");
    }

    protected override void Register()
    {
        EventManager.RegisterAlly(transform);
    }

    protected override void SetShipLayer(GameObject go)
    {
        UtilityFunctions.SetLayerRecursively(go, LayerMask.NameToLayer("Ally"), -1);
    }
}
