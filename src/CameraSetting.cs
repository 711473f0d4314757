using DG.Tweening;
using UnityEngine;

/// <summary>
/// Where the shop camera orbits a ship, and how it moves there.
/// </summary>
[System.Serializable]
public class CameraSetting
{
    public float Offset = 10f;
    public float DurationOffset = 0.5f;
    public Ease Ease;
    public Vector3 RotationOffset;
    public Vector3 PositionOffset;
}
