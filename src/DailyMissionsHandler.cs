/*
 * Runs two daily mission slots picked at random from a list, saving the picks, completion flags,
 * reroll count and next UTC midnight in SecurePlayerPrefs. Awake loads or creates that state,
 * resets it if the stored midnight has passed, applies completion overlays and fills both
 * description panels. Update counts down to the reset and calls RefreshDay when it is reached.
 * After a mission starts, Update waits for that mission's scene to appear before marking the
 * loading screen ready. StartMission1/2 queue the level, shared and mission scenes for async
 * loading.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using WelbeVel.LoadingScreen;
using System;
using WelbeVel.TimeTools;

public class DailyMissionsHandler : MonoBehaviour
{
    
    /// <summary>
    /// Pool of missions; the stored mission numbers are indexes into this array.
    /// </summary>
    public MissionDataObject[] missions;
    public Text[] timers;

    /// <summary>
    /// Mission assets currently shown in each slot, set by SetMission1 and SetMission2.
    /// </summary>
    private MissionDataObject currentMission1;
    private MissionDataObject currentMission2;
    /// <summary>
    /// Difficulty chosen for each slot and passed to EventManager at start; it stays 0 until a
    /// difficulty setter is called.
    /// </summary>
    private int mission1Difficulty;
    private int mission2Difficulty;
    /// <summary>
    /// Scene names that Update searches for after a start. For example, an asset named Mission07
    /// becomes Mission7, which matches the additive scene loaded as "Mission" + 7.
    /// </summary>
    private string mission1Name;
    private string mission2Name;
    /// <summary>
    /// Rerolls left today; RefreshDay resets this to 3.
    /// </summary>
    private int missionRerolls;
    /// <summary>
    /// Next reset moment: the UTC midnight following the day it was created, saved as a
    /// DateTime.ToBinary string under "tomorrow".
    /// </summary>
    private DateTime tomorrow;
    private DateTime currentTime;
    /// <summary>
    /// Set by StartMission1/2 and cleared by Update once the matching scene is loaded.
    /// </summary>
    private bool startLoading1;
    private bool startLoading2;

    public GameObject refreshText;
    public GameObject missionsCompletedText;
    /// <summary>
    /// Overlays marking a slot as completed; Update hides both completion texts when neither
    /// overlay is active.
    /// </summary>
    public GameObject mission1Deactive;
    public GameObject mission2Deactive;
    public GameObject[] rerollObj;
    public Text[] rerollCounters;

    public Descriptions DescriptionComponentsMission1;
    public Descriptions DescriptionComponentsMission2;

    [System.Serializable]
    public class Descriptions
    {
        public Text missionName;
        public Text missionDescription;
        public Text missionOverview;
        public Text gold;
        public Text Money;
    }

    /// <summary>
    /// Holds the load operations of the latest mission start and is cleared before each new set of
    /// loads.
    /// </summary>
    private List<AsyncOperation> asyncOperators = new List<AsyncOperation>();

    void Update()
    {
        currentTime = ProtectedTime.GetUTCTime();
        // Hours, Minutes and Seconds are span components, not totals, and are not zero-padded, so
        // 1 h 5 min 3 s left shows "1:5:3".
        var hoursLeft = (tomorrow - currentTime).Hours;
        var minutesLeft = (tomorrow - currentTime).Minutes;
        var secondsLeft = (tomorrow - currentTime).Seconds;

        for (int i = 0; i < timers.Length; i++)
        {
            timers[i].text = hoursLeft + ":" + minutesLeft + ":" + secondsLeft;
        }

        // Once the current time passes the stored midnight, the day is reset; that reset moves
        // tomorrow a day ahead, so this fires once per day.
        if (currentTime.Subtract(tomorrow).TotalSeconds > 0)
        {
            RefreshDay();
        }

        // With no rerolls left, every reroll button is hidden; only RefreshDay shows them again.
        if (missionRerolls <= 0)
        {
            for (int i = 0; i < rerollObj.Length; i++)
            {
                rerollObj[i].SetActive(false);
            }
        }

        // When neither slot is marked completed, both the refresh hint and the all-done text are
        // hidden.
        if (!mission1Deactive.activeSelf && !mission2Deactive.activeSelf)
        {
            missionsCompletedText.SetActive(false);
            refreshText.SetActive(false);
        }

        // Checks every loaded scene each frame. When the mission scene appears, the game may
        // start, the loading screen is told it is ready, and the run is flagged as a daily,
        // non-special mission.
        if (startLoading1)
        {
            for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
            {
                if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name == mission1Name)
                {
                    LoadInScenes.Instance.CanStartGame = true;
                    LoadingScreen.Instance.LoadingReady(true);
                    startLoading1 = false;
                    LoadInScenes.Instance.isSpecialMission = false;
                    LoadInScenes.Instance.isDailyMission = true;
                }
            }
        }

        if (startLoading2)
        {
            for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
            {
                if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name == mission2Name)
                {
                    LoadInScenes.Instance.CanStartGame = true;
                    LoadingScreen.Instance.LoadingReady(true);
                    startLoading2 = false;
                    LoadInScenes.Instance.isSpecialMission = false;
                    LoadInScenes.Instance.isDailyMission = true;
                }
            }
        }
    }

    void Awake()
    {
        currentTime = ProtectedTime.GetUTCTime();

        //CHECK IF SOMETHING HAS BEEN SAVED INSIDE OF TOMORROW, IF IT IS NULL WE CREATE NEW MISSION TIME.
        if (string.IsNullOrEmpty(SecurePlayerPrefs.GetString("tomorrow", string.Empty)))
        {
            //WE CREATE THE REFRESH HOUR HERE TOO.
            string tomorrowString = ProtectedTime.GetUTCTime().AddDays(1).Date.ToBinary().ToString();
            // First run or empty saved value: store the next UTC midnight, 3 rerolls, both slots
            // incomplete and two random mission indexes. Integer Random.Range excludes its upper
            // bound, so the indexes run from 0 to missions.Length - 1.
            SecurePlayerPrefs.SetString("tomorrow", tomorrowString);
            SecurePlayerPrefs.SetInt("missionRerolls", 3);
            SecurePlayerPrefs.SetInt("dailyMission1Completed", 0);
            SecurePlayerPrefs.SetInt("dailyMission2Completed", 0);
            SecurePlayerPrefs.SetInt("dailyMission1Number", UnityEngine.Random.Range(0, missions.Length));
            SecurePlayerPrefs.SetInt("dailyMission2Number", UnityEngine.Random.Range(0, missions.Length));
        }

        string savedTomorrow = SecurePlayerPrefs.GetString("tomorrow", string.Empty);
        // Convert.ToInt64 throws if the stored string is not a number. DateTime.FromBinary
        // restores the value saved with ToBinary, including its DateTime kind.
        long tomorrowBinary = Convert.ToInt64(savedTomorrow);
        tomorrow = DateTime.FromBinary(tomorrowBinary);

        // A missing key reads as 0 rerolls.
        missionRerolls = SecurePlayerPrefs.GetInt("missionRerolls", 0);
        for (int i = 0; i < rerollCounters.Length; i++)
        {
            rerollCounters[i].text = missionRerolls.ToString();
        }      

        //CHECKS IF A DAY HAS PASSED AFTER GAME WAS REACTIVATED
        TimeSpan newLimit = currentTime.Subtract(tomorrow);
        // A positive span means the saved midnight has passed, so the daily state is regenerated
        // before the completion flags below are read.
        if (newLimit.TotalSeconds > 0)
        {
            RefreshDay();
            Debug.Log("The day has passed :" + newLimit);
        }


        //CHECK TEXTS
        if (SecurePlayerPrefs.GetInt("dailyMission1Completed", 0) == 1)
        {
            // A completed slot shows its overlay together with the refresh hint.
            refreshText.SetActive(true);
            mission1Deactive.SetActive(true);
        }

        if (SecurePlayerPrefs.GetInt("dailyMission2Completed", 0) == 1)
        {
            refreshText.SetActive(true);
            mission2Deactive.SetActive(true);
        }

        if (SecurePlayerPrefs.GetInt("dailyMission1Completed", 0) == 1 && SecurePlayerPrefs.GetInt("dailyMission2Completed", 0) == 1)
        {
            // Both slots done: with rerolls left, only the refresh hint shows; with none left, the
            // all-done text shows and both overlays stay on.
            if (missionRerolls > 0)
            {
                refreshText.SetActive(true);
                missionsCompletedText.SetActive(false);
            }
            else
            {
                refreshText.SetActive(false);
                missionsCompletedText.SetActive(true);
                mission1Deactive.SetActive(true);
                mission2Deactive.SetActive(true);
            }
        }

        //SET MISSIONS
        SetMission1(SecurePlayerPrefs.GetInt("dailyMission1Number", 0));
        //IF THE MISSIONS ARE THE SAME, NEW MISSION2.
        if (SecurePlayerPrefs.GetInt("dailyMission1Number", 0) == SecurePlayerPrefs.GetInt("dailyMission2Number", 0))
        {
            // There is only one redraw on a clash, so both slots can still hold the same mission;
            // the new index is saved before slot 2 is shown.
            SecurePlayerPrefs.SetInt("dailyMission2Number", UnityEngine.Random.Range(0, missions.Length));
        }
        SetMission2(SecurePlayerPrefs.GetInt("dailyMission2Number", 0));   
    }

    void SetMission1(int mission)
    {
        // Throws if the index is outside the missions array.
        currentMission1 = missions[mission];
       
        DescriptionComponentsMission1.missionName.text = currentMission1.SubTitle;
        DescriptionComponentsMission1.missionDescription.text = currentMission1.Description;
        int money;
        int gold;
        currentMission1.GetReward(0, out money, out gold);
        // Rewards are read at difficulty 0. Money is doubled for display and gold is not, so a
        // base money reward of 100 reads 200.
        money *= 2;   
        DescriptionComponentsMission1.gold.text = gold.ToString();
        DescriptionComponentsMission1.Money.text = money.ToString();

    }

    void SetMission2(int mission)
    {
        // Same as SetMission1, but for slot 2's panel.
        currentMission2 = missions[mission];
        
        DescriptionComponentsMission2.missionName.text = currentMission2.SubTitle;
        DescriptionComponentsMission2.missionDescription.text = currentMission2.Description;
        int money;
        int gold;
        currentMission2.GetReward(0, out money, out gold);
        money *= 2;
        DescriptionComponentsMission2.gold.text = gold.ToString();
        DescriptionComponentsMission2.Money.text = money.ToString();
    }

    public void SetMission1Difficulty(int difficulty)
    {
        // Stores the slot 1 difficulty for StartMission1 and redraws the rewards at that
        // difficulty, again with money doubled and gold unchanged.
        mission1Difficulty = difficulty;
       
        int money;
        int gold;
        currentMission1.GetReward(difficulty, out money, out gold);
        money *= 2;
        DescriptionComponentsMission1.gold.text = gold.ToString();
        DescriptionComponentsMission1.Money.text = money.ToString();
    }

    public void SetMission2Difficulty(int difficulty)
    {
        // Same as SetMission1Difficulty, but for slot 2.
        mission2Difficulty = difficulty;

        int money;
        int gold;
        currentMission2.GetReward(difficulty, out money, out gold);
        money *= 2;
        DescriptionComponentsMission2.gold.text = gold.ToString();
        DescriptionComponentsMission2.Money.text = money.ToString();
    }

    public void StartMission1()
    {
        // Tells the loader which daily slot is running before the scenes change.
        WelbeVel.Singleton<LoadInScenes>.Instance.dailyMissionNumber = 1;

        WelbeVel.Singleton<Account>.Instance.SaveShipIndex();

        mission1Name = currentMission1.name;
        // The last two characters of the asset name are the mission number. A name shorter than
        // two characters throws here, and a non-numeric suffix makes int.Parse throw.
        string missionNumber = mission1Name.Substring(mission1Name.Length - 2);

        if (missionNumber.StartsWith("0"))
        {
            // Drops only the leading zero of the suffix so the name matches the scene loaded as
            // "Mission" + number.
            mission1Name = mission1Name.Remove(mission1Name.Length - 2, 1);
        }

        int mission = int.Parse(missionNumber);

        MissionBriefing.SetMissionLevel(mission);
        EventManager.SetMission(mission);
        EventManager.SetDifficulty(mission1Difficulty);

        DG.Tweening.DOTween.KillAll(false);

        asyncOperators.Clear();

        // Load Level
        if (mission <= 28)
        {
            // Missions numbered 28 or below use Level_Scene, 29 to 35 use CampaignBulge, and later
            // ones use CampaignBaltics. This Single load replaces the open scenes, and the
            // additive loads queued after it stack on top.
            asyncOperators.Add(SceneManager.LoadSceneAsync("Level_Scene", LoadSceneMode.Single));
        }
        else if (mission <= 35)
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync("CampaignBulge", LoadSceneMode.Single));
        }
        else
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync("CampaignBaltics", LoadSceneMode.Single));
        }

        // Load Essentials
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));

        // Global Tips
        asyncOperators.Add(SceneManager.LoadSceneAsync("VictoryAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("DefeatAnimation", LoadSceneMode.Additive));


        // Load Mission Scene
        asyncOperators.Add(SceneManager.LoadSceneAsync("Mission" + mission, LoadSceneMode.Additive));

        //to taxi in special missions
        WelbeVel.Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
        // Arms the Update check that waits for the scene named mission1Name.
        startLoading1 = true;
        // The coroutine only picks which loading screen to show, then ends after one frame.
        StartCoroutine(ProcessSceneLoading());
    }

    public void StartMission2()
    {
        // Mirror of StartMission1 for slot 2, using mission2Name, mission2Difficulty and
        // startLoading2.
        WelbeVel.Singleton<LoadInScenes>.Instance.dailyMissionNumber = 2;

        WelbeVel.Singleton<Account>.Instance.SaveShipIndex();

        mission2Name = currentMission2.name;
        string missionNumber = mission2Name.Substring(mission2Name.Length - 2);

        if (missionNumber.StartsWith("0"))
        {
            mission2Name = mission2Name.Remove(mission2Name.Length - 2, 1);
        }

        int mission = int.Parse(missionNumber);

        MissionBriefing.SetMissionLevel(mission);
        EventManager.SetMission(mission);
        EventManager.SetDifficulty(mission2Difficulty);

        DG.Tweening.DOTween.KillAll(false);

        asyncOperators.Clear();

        // Load Level
        if (mission <= 28)
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync("Level_Scene", LoadSceneMode.Single));
        }
        else if (mission <= 35)
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync("CampaignBulge", LoadSceneMode.Single));
        }
        else
        {
            asyncOperators.Add(SceneManager.LoadSceneAsync("CampaignBaltics", LoadSceneMode.Single));
        }

        // Load Essentials
        asyncOperators.Add(SceneManager.LoadSceneAsync("Essentials", LoadSceneMode.Additive));

        // Global Tips
        asyncOperators.Add(SceneManager.LoadSceneAsync("VictoryAnimation", LoadSceneMode.Additive));
        asyncOperators.Add(SceneManager.LoadSceneAsync("DefeatAnimation", LoadSceneMode.Additive));


        // Load Mission Scene
        asyncOperators.Add(SceneManager.LoadSceneAsync("Mission" + mission, LoadSceneMode.Additive));


        //to taxi in special missions
        WelbeVel.Singleton<LoadInScenes>.Instance.ShowAdvertisement = false;
        startLoading2 = true;
        StartCoroutine(ProcessSceneLoading());
    }


    IEnumerator ProcessSceneLoading()
    {
        // Shows the fake loading screen when the account can show an ad, otherwise the normal
        // loading screen; it does not wait on the scene operations.
        if (WelbeVel.Singleton<Account>.Instance.CanShowAd)
        {
            WelbeVel.Singleton<LoadingScreen>.Instance.LoadFake(true);
        }
        else
        {
            WelbeVel.Singleton<LoadingScreen>.Instance.ShowLoadingScreen();
        }

        yield return null;
    }

    public void WatchAdForRefresh(int mission)
    {
        // A value of 1 rerolls slot 1; any other value rerolls slot 2.
        if (mission == 1)
        {
            RefreshMission1();
        }
        else
        {
            RefreshMission2();
        }
    }

    public void RefreshMission1()
    {
        // Spends one reroll and saves the new count, then clears slot 1's completed state and
        // draws a new random mission. The draw may repeat the previous mission or match slot 2.
        missionRerolls--;
        for (int i = 0; i < rerollCounters.Length; i++)
        {
            rerollCounters[i].text = missionRerolls.ToString();
        }
        SecurePlayerPrefs.SetInt("missionRerolls", missionRerolls);
        SecurePlayerPrefs.SetInt("dailyMission1Completed", 0);
        mission1Deactive.SetActive(false);

        SecurePlayerPrefs.SetInt("dailyMission1Number", UnityEngine.Random.Range(0, missions.Length));
        SetMission1(SecurePlayerPrefs.GetInt("dailyMission1Number", 0));         
        
    }

    public void RefreshMission2()
    {
        // Same as RefreshMission1, but for slot 2.
        missionRerolls--;
        for (int i = 0; i < rerollCounters.Length; i++)
        {
            rerollCounters[i].text = missionRerolls.ToString();
        }
        SecurePlayerPrefs.SetInt("missionRerolls", missionRerolls);
        SecurePlayerPrefs.SetInt("dailyMission2Completed", 0);
        mission2Deactive.SetActive(false);

        SecurePlayerPrefs.SetInt("dailyMission2Number", UnityEngine.Random.Range(0, missions.Length));
        SetMission2(SecurePlayerPrefs.GetInt("dailyMission2Number", 0));         

    }

    /// <summary>
    /// Daily reset draws new indexes with one redraw on a clash and hides all hints. It stores and
    /// reloads the next midnight, restores 3 rerolls and shows the reroll buttons.
    /// </summary>
    public void RefreshDay()
    {
        SecurePlayerPrefs.SetInt("dailyMission1Completed", 0);
        SecurePlayerPrefs.SetInt("dailyMission1Number", UnityEngine.Random.Range(0, missions.Length));

        SecurePlayerPrefs.SetInt("dailyMission2Completed", 0);
        SecurePlayerPrefs.SetInt("dailyMission2Number", UnityEngine.Random.Range(0, missions.Length));
        //IF BOTH MISSION IDS ARE THE SAME, NEW MISSION TWO
        if (SecurePlayerPrefs.GetInt("dailyMission1Number", 0) == SecurePlayerPrefs.GetInt("dailyMission2Number", 0))
        {
            SecurePlayerPrefs.SetInt("dailyMission2Number", UnityEngine.Random.Range(0, missions.Length));
        }
        SetMission1(SecurePlayerPrefs.GetInt("dailyMission1Number", 0));
        SetMission2(SecurePlayerPrefs.GetInt("dailyMission2Number", 0));
        mission1Deactive.SetActive(false);
        mission2Deactive.SetActive(false);
        refreshText.SetActive(false);
        missionsCompletedText.SetActive(false);
        SecurePlayerPrefs.SetString("tomorrow", ProtectedTime.GetUTCTime().AddDays(1).Date.ToBinary().ToString());
        // The new midnight is read back from the saved string, so the field matches what a later
        // Awake will load.
        tomorrow = DateTime.FromBinary(Convert.ToInt64(SecurePlayerPrefs.GetString("tomorrow", string.Empty)));
        SecurePlayerPrefs.SetInt("missionRerolls", 3);
        missionRerolls = 3;
        for (int i = 0; i < rerollCounters.Length; i++)
        {
            rerollCounters[i].text = missionRerolls.ToString();
        }
        for (int i = 0; i < rerollObj.Length; i++)
        {
            rerollObj[i].SetActive(true);
        }
    }
}
