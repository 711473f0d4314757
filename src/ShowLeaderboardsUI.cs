/*
 * On click, shows the leaderboard through Unity's Social API if the local user is signed in, and
 * otherwise starts authentication.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;
using WelbeVel.UI;

[RequireComponent(typeof(UIButton))]
public class ShowLeaderboardsUI : MonoBehaviour {
	protected UIButton UIButton;

	protected virtual void Awake() {
		UIButton = GetComponent<UIButton>();
		UIButton.onClick.AddListener(OnClick);
	}

	protected virtual void OnClick() {
		if (Social.localUser.authenticated) {
            Social.ShowLeaderboardUI();
            Debug.Log("ShowLeaderboardUI");
        } else {
            Debug.Log("Trying to activate");

            if (Social.localUser != null) {
                Debug.Log("Trying to authenticate");
                // Callback ignores the result, so after signing in a second click is needed to
                // open the leaderboard.
                Social.localUser.Authenticate(Callback);
            }
        }
	}

    void Callback(bool success) {
    }
}
