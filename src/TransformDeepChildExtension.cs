using UnityEngine;

public static class TransformDeepChildExtension
{
    /// <summary>
    /// The first child at any depth with this name or path ("Parent/Child"), breadth first, or
    /// null.
    /// </summary>
    public static Transform FindDeepChild(this Transform parent, string nameOrPath)
    {
        Transform result = parent.Find(nameOrPath);
        if (result != null)
            return result;

        for (int i = 0; i < parent.childCount; i++)
        {
            result = parent.GetChild(i).FindDeepChild(nameOrPath);
            if (result != null)
                return result;
        }

        return null;
    }
}
