/*
 * Leaderboard panel built on Unity's Social API. Each time it is enabled, it shows either the
 * logged-in or the logged-out state, resets both rank texts to "-", and shows the current tank's
 * name. The leaderboard ID is chosen by matching the current tank's TankType against
 * LeaderboardIDs. If PostScoreOnStart is set, the endless-mode kill total is reported once in
 * Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using WelbeVel;

public class LeaderboardHighscore : MonoBehaviour
{
    /// <summary>
    /// GetLeaderboardID scans these in order, and the first entry whose TankType matches wins.
    /// </summary>
    public LeaderboardData[] LeaderboardIDs;

    public GameObject NotLoggedInState;
    public GameObject LoggedInState;
    public Text WorldRank;
    public Text SocialRank;
    public Text TankName;

    public bool PostScoreOnStart;

    void OnEnable()
    {
        // The login state is read again on every enable, so the panel reflects whatever happened
        // while it was hidden.
        bool loggedIn = Social.localUser.authenticated;
        Debug.Log("Am i logged in? :" + loggedIn);
        NotLoggedInState.SetActive(!loggedIn);
        LoggedInState.SetActive(loggedIn);
        WorldRank.text = "-";
        SocialRank.text = "-";
        // The name comes from the Database tank at Account's CurrentShipIndex.
        TankName.text = Singleton<Database>.Instance.GetTankData(Singleton<Account>.Instance.CurrentShipIndex).UIFriendlyName;
        
        if (loggedIn)
        {
            FetchScore();
        }
    }

    void OnDisable()
    {
        WorldRank.text = "-";
        SocialRank.text = "-";
    }

    void Start()
    {
        if (PostScoreOnStart)
        {
            PostScore();
        }
    }

    public void LogIn()
    {
        // LoggedIn receives the result; on failure nothing changes and the logged-out state stays
        // visible.
        Social.localUser.Authenticate(LoggedIn);
        Debug.Log("Log me in");
    }

    void LoggedIn(bool state)
    {
        if (state)
        {
            NotLoggedInState.SetActive(false);
            LoggedInState.SetActive(true);
            FetchScore();
        }
    }

    public void ShowLeaderboard()
    {
        Debug.Log("SHOW");
        Social.ShowLeaderboardUI();
    }

    void PostScore()
    {
        Debug.Log("Post Score");
        string id = GetLeaderboardID();
        
        // When not signed in, the kill total is also saved locally under "EndlessKills" in
        // SecurePlayerPrefs before the report below is attempted.
        if (!Social.localUser.authenticated)
        {
            SecurePlayerPrefs.SetInt("EndlessKills",EndlessManager.Instance.TotalWaveStats.Kills);
            Debug.Log("!social.localuser.authenticated");
        }

        // An empty ID is only logged; the report call below runs either way.
        if (string.IsNullOrEmpty(id))
        {
            Debug.LogError("Leaderboard ID is empty!");
        }

        // The completion callback only logs whether the report succeeded.
        Social.ReportScore(EndlessManager.Instance.TotalWaveStats.Kills, id, delegate(bool success)
        {
            Debug.Log("Post score success: " + success);
        });
    }

    private string GetLeaderboardID()
    {
        // The tank type is read from Database.Tanks at the current ship index; null is returned
        // when no entry matches.
        TankType currentType = Singleton<Database>.Instance.Tanks[Singleton<Account>.Instance.CurrentShipIndex].TankType;
        for (int i = 0; i < LeaderboardIDs.Length; i++)
        {
            if (currentType == LeaderboardIDs[i].TankType)
            {
                return LeaderboardIDs[i].LeaderBoardID;
            }
        }

        return null;  
    }

    private void FetchScore()
    {
        string id = GetLeaderboardID();

        Debug.Log("Fetch Score");

        if (string.IsNullOrEmpty(id))
        {
            Debug.Log("leaderboardId is empty");
            return;
        }
    }

    /// <summary>
    /// Serializable so the TankType and ID pairs can be edited in the inspector.
    /// </summary>
    [Serializable]
    public class LeaderboardData
    {
        public TankType TankType;
        public string LeaderBoardID;
    }
}
