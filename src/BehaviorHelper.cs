using UnityEngine;

/// <summary>
/// Lets tasks of a behaviour tree find the ship the tree drives.
/// </summary>
public class BehaviorHelper : MonoBehaviour
{
    [SerializeField]
    private GameObject rootGameObject;

    /// <summary>
    /// The object set in the inspector, or else the root of this hierarchy.
    /// </summary>
    public GameObject RootGameObject
    {
        get { return rootGameObject != null ? rootGameObject : transform.root.gameObject; }
    }
}
