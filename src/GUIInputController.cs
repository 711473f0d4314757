using UnityEngine;

public class GUIInputController : MonoBehaviour
{

	/// <summary>
	/// The most recent Awake wins, so with several instances only the last one is reachable.
	/// </summary>
	private static GUIInputController instance;

	public static GUIInputController Instance {
		get { return instance; }
	}

	void Awake ()
	{
		instance = this;
	}

    /// <summary>
    /// Searches the whole hierarchy below this object by name. Returns the transform it switched,
    /// or null when nothing matches.
    /// </summary>
    public Transform TurnOffByName(string name)
    {
        Transform transform = TransformDeepChildExtension.FindDeepChild(this.transform, name);
        if (transform != null)
        {
            transform.gameObject.SetActive(false);
            return transform;
        }
        return null;
    }

    public Transform TurnOnByName(string name)
    {
        Transform transform = TransformDeepChildExtension.FindDeepChild(this.transform, name);
        if (transform != null)
        {
            transform.gameObject.SetActive(true);
            return transform;
        }
        return null;
    }
}
