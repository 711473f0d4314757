using UnityEngine;

/// <summary>
/// A prefab that is loaded from Resources the first time its Value is read.
/// </summary>
[System.Serializable]
public class ResourceGameObject
{
    public string Path = string.Empty;

    private GameObject _value;

    public GameObject Value
    {
        get
        {
            if (_value == null && !string.IsNullOrEmpty(Path))
            {
                _value = (GameObject)Resources.Load(Path, typeof(GameObject));
            }
            return _value;
        }
    }
}
