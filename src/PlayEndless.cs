/*
 * Loads the endless mode through the LoadInScenes singleton when the required UIButton on this
 * object is clicked.
 */
using UnityEngine;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))]
public class PlayEndless : MonoBehaviour
{
	protected UIButton UIButton;

	protected virtual void Awake()
	{
		UIButton = GetComponent<UIButton>();
		UIButton.onClick.AddListener(OnClick);
	}

	protected virtual void OnClick()
	{
		WelbeVel.Singleton<LoadInScenes>.Instance.LoadEndless();
	}
}
