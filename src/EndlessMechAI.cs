/*
 * Mech enemy for endless mode whose start-up waits for SetEnemy. SetEnemy first sets the type and
 * the wave stats modifier, which GetDifficultyModifier returns, and its flag sets every
 * EnemyFireable to Veteran.
 */
using UnityEngine;

public class EndlessMechAI : EnemyMechAI
{
    private float diffModifier = 1;

    protected override void Start()
    {
    }

    public void SetEnemy(TankType type, float statsModifier, bool hasAimbot)
    {
        TankType = type;
        diffModifier = statsModifier;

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
