using UnityEngine;

/// <summary>
/// A weapon load that behaviour tasks can fire, such as the gun of an airstrike aircraft.
/// </summary>
public interface IFireLoad
{
    bool IsFiring { get; }

    void Use(Transform target);
}
