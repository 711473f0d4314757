using UnityEngine;

/// <summary>
/// A sprite that is loaded from Resources the first time its Value is read.
/// </summary>
[System.Serializable]
public class ResourceSprite
{
    public string Path = string.Empty;

    private Sprite _value;

    public Sprite Value
    {
        get
        {
            if (_value == null && !string.IsNullOrEmpty(Path))
            {
                _value = (Sprite)Resources.Load(Path, typeof(Sprite));
            }
            return _value;
        }
    }
}
