using UnityEngine;

/// <summary>
/// Abstract base for ship data assets, holding a display name and flag sprite for UI.
/// </summary>
public abstract class ShipDataObject : ScriptableObject
{
    public enum TestEnum
    {
        yo, derp
    }

    [Header("UI")]
    public string UIFriendlyName;
    public Sprite UIFlag;
}
