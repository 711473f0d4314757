/*
 * Keeps campaign and special-mission progress in one persistent singleton. Unlock counts are
 * loaded from SecurePlayerPrefs, and per-level difficulty lists are loaded from XML strings in
 * PlayerPrefs. EventManager events set the current level or special mission and report
 * completions. The current mission, campaign, difficulty and mode are read from
 * LoadInScenes.Instance. A completion writes a flag per mission and difficulty, may raise the
 * unlock count, and at a campaign's last level raises the unlocked difficulty for the whole
 * campaign. Static helpers hold the campaign boundaries and the completion-flag lookups.
 */
using UnityEngine;
using WelbeVel.Serialize;
using WelbeVel;
using System.Collections.Generic;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Upper bound for unlockedLevels, and the last level of campaign 7.
    /// </summary>
    public const int LastLevelIndex = 39;
    /// <summary>
    /// Upper bound for unlockedSpecialMissions.
    /// </summary>
    public const int LastSpecialMissionIndex = 5;
    /// <summary>
    /// Set by the first Awake; later copies destroy themselves.
    /// </summary>
    public static LevelManager Instance;

    public int CurrentLevel
    {
        get
        {
            return currentLevel;
        }
    }

    public int CurrentSpecialMission
    {
        get
        {
            return currentSpecialMission;
        }
    }

    public int UnlockedLevels
    {
        get
        {
            return unlockedLevels;
        }
    }

    public int UnlockedSpecialMissions
    {
        get
        {
            return unlockedSpecialMissions;
        }
    }

    // Completed Levels
    private int unlockedLevels;
    /// <summary>
    /// Highest special mission the player may play; it defaults to 1 when nothing is saved.
    /// </summary>
    private int unlockedSpecialMissions;

    /// <summary>
    /// Changed only by the SetMission and SetCampaign events.
    /// </summary>
    private int currentLevel = 1;
    private int currentSpecialMission = 1;

    /// <summary>
    /// Indexed by level number and holds the highest difficulty unlocked there. Campaign levels
    /// start at 1, so index 0 is never raised, and missing entries read as 0.
    /// </summary>
    protected List<int> _difficultyUnlocked = new List<int>();
    protected List<int> _specialDifficultyUnlocked = new List<int>();

    /// <summary>
    /// Stays -1 unless the last completion was a first clear; DidJustComplete compares against it.
    /// </summary>
    private int lastNewCompletedLevel = -1;
    private int lastSpecialMissionCompleted = -1;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }
    }

    void Start()
    {
        // Loads saved progress in Start, after Awake has settled the singleton.
        Load();
    }

    /// <summary>
    /// Completions are recorded only while this component is enabled.
    /// </summary>
    void OnEnable()
    {
        // Set Unlocked Missions
        EventManager.OnMissionComplete += EventManager_OnMissionComplete;

        EventManager.OnSetMission += EventManager_SetMission;
        EventManager.OnSetCampaign += EventManager_SetCampaign;
        EventManager.OnSetSpecialMission += EventManager_SetSpecialMission;
    }

    void OnDisable()
    {
        EventManager.OnMissionComplete -= EventManager_OnMissionComplete;
        EventManager.OnSetMission -= EventManager_SetMission;
        EventManager.OnSetCampaign -= EventManager_SetCampaign;
        EventManager.OnSetSpecialMission -= EventManager_SetSpecialMission;

    }

    private void EventManager_SetCampaign(int campaignIndex)
    {
        // Maps a zero-based campaign index to that campaign's first level, matching
        // GetCampaignLevels; for example campaignIndex 2 gives level 11. Other indexes leave currentLevel
        // unchanged.
        switch (campaignIndex + 1)
        {
            case 1:
                currentLevel = 1;
                break;
            case 2:
                currentLevel = 4;
                break;
            case 3:
                currentLevel = 11;
                break;
            case 4:
                currentLevel = 18;
                break;
            case 5:
                currentLevel = 25;
                break;
            case 6:
                currentLevel = 29;
                break;
            case 7:
                currentLevel = 36;
                break;
        }
    }

    /// <summary>
    /// Levels past the end of the list, for example before anything has been saved, report
    /// difficulty 0.
    /// </summary>
    public int GetDifficultyUnlocked(int level)
    {
        if (level < _difficultyUnlocked.Count)
            return _difficultyUnlocked[level];

        return 0;
    }

    public int GetSpecialDifficultyUnlocked(int level)
    {
        if (level < _specialDifficultyUnlocked.Count)
            return _specialDifficultyUnlocked[level];

        return 0;
    }

    protected void Load()
    {
        // Both counts default to 1, so the first level and the first special mission are available
        // from the start.
        unlockedLevels = SecurePlayerPrefs.GetInt("completedLevel", 1);
        unlockedSpecialMissions = SecurePlayerPrefs.GetInt("completedSpecialMission", 1);

        // Falls back to an empty list when deserialization returns null.
        _difficultyUnlocked = SerializeToString.XmlDeserializeFromString<List<int>>(PlayerPrefs.GetString("DifficultyUnlocked", string.Empty)) ?? new List<int>();
        _specialDifficultyUnlocked = SerializeToString.XmlDeserializeFromString<List<int>>(PlayerPrefs.GetString("SpecialDifficultyUnlocked", string.Empty)) ?? new List<int>();

    }

    private void EventManager_SetMission(int mission)
    {
        currentLevel = mission;
    }

    private void EventManager_SetSpecialMission(int specialMission)
    {
        currentSpecialMission = specialMission;
    }

    private void EventManager_OnMissionComplete()
    {
        Debug.Log("Mission Completed debug");

        // Special missions are handled separately and never touch the campaign counters.
        if (LoadInScenes.Instance.isSpecialMission)
        {
            EventManager_OnSpecialMissionComplete();
            return;        
        }
        else
        {
            lastNewCompletedLevel = -1;

            // The first-clear check runs before the flag is written below, so it still sees the
            // previous state.
            if(PlayerPrefs.GetInt("Completed" + LoadInScenes.Instance.CurrentMission + "Difficulty" + LoadInScenes.Instance.Difficulty, 0) == 0)
            {
                lastNewCompletedLevel = LoadInScenes.Instance.CurrentMission;
            }

            // Only clearing the highest unlocked level advances progress. With unlockedLevels at
            // 5, completing mission 5 saves 6, while completing mission 3 leaves it at 5; the
            // count never passes 39.
            if (LoadInScenes.Instance.CurrentMission == unlockedLevels && unlockedLevels < LastLevelIndex)
            {
                unlockedLevels++;
                SecurePlayerPrefs.SetInt("completedLevel", unlockedLevels);
            }

            PlayerPrefs.SetInt("Completed" + LoadInScenes.Instance.CurrentMission + "Difficulty" + LoadInScenes.Instance.Difficulty, 1);

            // Usually returns without change unless the current mission ends its campaign.
            UnlockedDifficulty(LoadInScenes.Instance.CurrentMission, (DifficultyType)LoadInScenes.Instance.Difficulty);

            // Counts every campaign completion toward a rating prompt; special missions increment
            // the same key.
            PlayerPrefs.SetInt("AskToRate", PlayerPrefs.GetInt("AskToRate", 0) + 1);
        }
    }

    private void EventManager_OnSpecialMissionComplete()
    {
        Debug.Log("spec Completed debug");

        lastSpecialMissionCompleted = -1;

        // Checks the current special mission and difficulty before its flag is written below.
        if (!IsSpecialMissionCompleted())
        {
            lastSpecialMissionCompleted = LoadInScenes.Instance.CurrentSpecialMission;
        }

        // Only clearing the highest unlocked special mission unlocks the next one, capped at
        // LastSpecialMissionIndex.
        if (LoadInScenes.Instance.CurrentSpecialMission == unlockedSpecialMissions && unlockedSpecialMissions < LevelManager.LastSpecialMissionIndex)
        {
            unlockedSpecialMissions++;
        }
        Debug.Log("Last spec completed" + lastSpecialMissionCompleted);
        Debug.Log("unlockedSpecialMissions" + unlockedSpecialMissions);
        // Saved on every completion, even when the count did not change.
        SecurePlayerPrefs.SetInt("completedSpecialMission", unlockedSpecialMissions);
        PlayerPrefs.SetInt("CompletedSpecial" + LoadInScenes.Instance.CurrentSpecialMission + "Difficulty" + LoadInScenes.Instance.Difficulty, 1);
        // The next difficulty of this special mission alone; the list is padded with zeros so it can
        // be indexed by mission number.
        int special = LoadInScenes.Instance.CurrentSpecialMission;
        while (_specialDifficultyUnlocked.Count <= special)
        {
            _specialDifficultyUnlocked.Add(0);
        }
        // For example, clearing special mission 2 at difficulty 1 pads the list to at least three
        // entries and sets entry 2 to at least 2.
        _specialDifficultyUnlocked[special] = Mathf.Max(_specialDifficultyUnlocked[special], LoadInScenes.Instance.Difficulty + 1);
        PlayerPrefs.SetString("SpecialDifficultyUnlocked", _specialDifficultyUnlocked.XmlSerializeToString());

        PlayerPrefs.SetInt("AskToRate", PlayerPrefs.GetInt("AskToRate", 0) + 1);

    }

    /// <summary>
    /// Raises every level of the current campaign to difficulty+1 (for example difficulty 1 gives 2),
    /// but only at a campaign's final level unless forceUnlock is set. Both the check and the loop
    /// use the current mission and campaign, not the level argument.
    /// </summary>
    public void UnlockedDifficulty(int level, DifficultyType difficulty , bool forceUnlock = false)
    {
        if(!IsLastLevelOfCampaign(LoadInScenes.Instance.CurrentMission, LoadInScenes.Instance.CurrentCampaign) && !forceUnlock)
        {
            return;
        }

        int[] campaignLevel = GetCampaignLevels(LoadInScenes.Instance.CurrentCampaign);
        for(int i = 0; i < campaignLevel.Length; i++) {

            // Pads with zeros until the list can be indexed by this level.
            if (campaignLevel[i] + 1 > _difficultyUnlocked.Count)
            {
                for(int j = _difficultyUnlocked.Count; j < campaignLevel[i] + 1; j++)
                {
                    _difficultyUnlocked.Add(0);
                }
            }

            if (campaignLevel[i] < _difficultyUnlocked.Count)
            {
                _difficultyUnlocked[campaignLevel[i]] = Mathf.Max(_difficultyUnlocked[campaignLevel[i]], (int)difficulty+1);
            }
            else
            {
                Debug.LogError("Something went horribly wrong with saving difficulty");
            }
        }
        
        // The whole list is rewritten after the loop.
        PlayerPrefs.SetString("DifficultyUnlocked", _difficultyUnlocked.XmlSerializeToString());
    }

    /// <summary>
    /// Pads the list for every level of the current campaign, but raises only the entry equal to
    /// mission by one, clamped to 0..3. For example, 2 becomes 3 and 3 stays 3. A mission outside
    /// the current campaign only causes padding, and the list is still saved.
    /// </summary>
    public void UnlockedMissionDifficulty(int mission)
    {
        int[] campaignLevel = GetCampaignLevels(LoadInScenes.Instance.CurrentCampaign);
        for (int i = 0; i < campaignLevel.Length; i++)
        {

            if (campaignLevel[i] + 1 > _difficultyUnlocked.Count)
            {
                for (int j = _difficultyUnlocked.Count; j < campaignLevel[i] + 1; j++)
                {
                    _difficultyUnlocked.Add(0);
                }
            }

            if (campaignLevel[i] == mission)
            {
                if (campaignLevel[i] < _difficultyUnlocked.Count)
                {
                    _difficultyUnlocked[campaignLevel[i]] = Mathf.Clamp(_difficultyUnlocked[campaignLevel[i]] + 1, 0, 3);
                }
                else
                {
                    Debug.LogError("Something went horribly wrong with saving difficulty");
                }
            }
        }

        PlayerPrefs.SetString("DifficultyUnlocked", _difficultyUnlocked.XmlSerializeToString());
    }

    public bool DidJustComplete()
    {
        // True only while the current mission (during a special mission, the current special
        // mission) is the one most recently cleared for the first time.
        if (LoadInScenes.Instance.isSpecialMission)
            return LoadInScenes.Instance.CurrentSpecialMission == lastSpecialMissionCompleted;
        return LoadInScenes.Instance.CurrentMission == lastNewCompletedLevel;
    }

    /// <summary>
    /// Negative arguments mean the current mission and difficulty. During a special mission, the
    /// level argument is ignored and the current special mission is checked instead.
    /// </summary>
    public static bool IsLevelCompleted(int level = -1, int difficulty = -1)
    {
        if(LoadInScenes.Instance.isSpecialMission)
        {
            return IsSpecialMissionCompleted(-1, difficulty);
        }

        if (level < 0)
        {
            level = LoadInScenes.Instance.CurrentMission;
        }
        if (difficulty < 0)
        {
            difficulty = LoadInScenes.Instance.Difficulty;
        }

        // Reads the flag written by EventManager_OnMissionComplete.
        return PlayerPrefs.GetInt("Completed" + level + "Difficulty" + difficulty, 0) == 1;
    }

    public static bool IsSpecialMissionCompleted(int level = -1, int difficulty = -1)
    {
        if (level < 0)
        {
            level = LoadInScenes.Instance.CurrentSpecialMission;
        }
        if (difficulty < 0)
        {
            difficulty = LoadInScenes.Instance.Difficulty;
        }

        // Special missions use their own "CompletedSpecial" key prefix, so their flags never
        // collide with campaign flags.
        return PlayerPrefs.GetInt("CompletedSpecial" + level + "Difficulty" + difficulty, 0) == 1;
    }

    /// <summary>
    /// Each pair is a campaign and the last element of its GetCampaignLevels array; both must
    /// match, so level 3 with campaign 2 gives false.
    /// </summary>
    public static bool IsLastLevelOfCampaign(int level, int campaign)
    {
        if (level == 3 && campaign == 1 || level == 10 && campaign == 2 || level == 17 && campaign == 3 || level == 24 && campaign == 4 || level == 28 && campaign == 5
            || level == 35 && campaign == 6 || level == LevelManager.LastLevelIndex && campaign == 7)
        {
            return true;
        }

        
        return false;
    }

    public static bool IsLastLevel(int level)
    {
        // True for 39 and anything above it.
        return level >= LevelManager.LastLevelIndex;
    }

    /// <summary>
    /// Campaign numbers here are one-based, while SetCampaign receives a zero-based index. An
    /// unknown campaign logs an error and returns an empty array.
    /// </summary>
    public static int[] GetCampaignLevels(int campaign)
    {
        if(campaign == 1)
        {
            return new []{1, 2, 3};
        }
        else if (campaign == 2)
        {
            return new[] { 4, 5, 6, 7, 8, 9, 10 };
        }
        else if (campaign == 3)
        {
            return new[] { 11, 12, 13, 14, 15, 16, 17 };
        }
        else if (campaign == 4)
        {
            return new[] { 18, 19, 20, 21, 22, 23, 24 };
        }
        else if (campaign == 5)
        {
            return new[] { 25, 26, 27, 28 };
        }
        else if (campaign == 6)
        {
            return new[] { 29, 30, 31, 32, 33, 34, 35 };
        }
        else if (campaign == 7)
        {
            return new[] { 36, 37, 38, 39, 40, 41, 39 };
        }

        Debug.LogError("No campaign levels could be found");
        return new int[0];
    }
}
