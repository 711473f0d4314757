using UnityEngine;

/// <summary>
/// A group of mission targets with the text shown for them. A target counts as destroyed once its
/// object is gone or its Health is dead.
/// </summary>
public class MissionDestructibles : MonoBehaviour
{
    public string Description;
    /// <summary>
    /// Localisation term of the description; used before Description when set.
    /// </summary>
    public string LocalisedID;
    public Transform[] DestructibleItems = new Transform[0];

    public uint DestroyedItems
    {
        get
        {
            uint destroyed = 0;
            for (int i = 0; i < DestructibleItems.Length; i++)
            {
                if (IsDestroyed(DestructibleItems[i]))
                {
                    destroyed++;
                }
            }
            return destroyed;
        }
    }

    private bool IsDestroyed(Transform target)
    {
        if (target == null)
        {
            return true;
        }

        Health health = target.GetComponent<Health>();
        return health != null && !health.IsAlive();
    }
}
