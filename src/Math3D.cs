using UnityEngine;

public static class Math3D
{
    /// <summary>
    /// Length of the vector on the ground plane, without its height.
    /// </summary>
    public static float DistanceXZ(Vector3 vector)
    {
        return Mathf.Sqrt(vector.x * vector.x + vector.z * vector.z);
    }
}
