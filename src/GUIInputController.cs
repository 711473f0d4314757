/*
 * Exposes the most recently awakened instance through a static property and lets callers activate
 * or deactivate any descendant of its transform, found by name at any depth.
 */
using UnityEngine;

public class GUIInputController : MonoBehaviour
{

	private static GUIInputController instance;

	public static GUIInputController Instance {
		get { return instance; }
	}

	void Awake ()
	{
		// Each Awake overwrites the field, so a later instance replaces an earlier one.
		instance = this;
	}

    public Transform TurnOffByName(string name)
    {
        // Both methods return the found child after switching it, or null when no descendant has
        // that name.
        Transform child = TransformDeepChildExtension.FindDeepChild(transform, name);
        if (child != null)
        {
            child.gameObject.SetActive(false);
            return child;
        }
        return null;
    }

    public Transform TurnOnByName(string name)
    {
        Transform child = TransformDeepChildExtension.FindDeepChild(transform, name);
        if (child != null)
        {
            child.gameObject.SetActive(true);
            return child;
        }
        return null;
    }
}
