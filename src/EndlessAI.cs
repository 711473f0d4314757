using UnityEngine;

/// <summary>
/// Endless-mode tank. Start is left empty so the ship is only built when SetEnemy runs, after the
/// type and modifier have been set.
/// </summary>
public class EndlessAI : EnemyTankAI
{
    private float diffModifier = 1;

    protected override void Start()
    {
    }

    public void SetEnemy(TankType type, float statsModifier, bool hasAimbot)
    {
        TankType = type;
        diffModifier = statsModifier;

        // InitializeShip reads the type and the modifier, so they are set first.
        base.Start();
        if (hasAimbot)
        {
            EnemyFireable[] fireables = GetComponents<EnemyFireable>();
            for (int i = 0; i < fireables.Length; i++)
            {
                fireables[i].SetDifficulty(DifficultyType.Veteran);
            }
        }
    }

    protected override float GetDifficultyModifier()
    {
        return diffModifier;
    }
}
