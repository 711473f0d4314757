using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelbeVel;
using WelbeVel.LoadingScreen;

/// <summary>
/// Holds what is being played (mission, campaign, difficulty) across scene loads and loads the
/// scenes for it: a level scene, then Essentials, the two result animation scenes and the mission
/// scene on top. The game starts (OnDoneHandler) once the scenes are in and the loading screen is
/// done. A later copy removes itself.
/// </summary>
public class LoadInScenes : Singleton<LoadInScenes>
{
    /// <summary>
    /// The menu is the build scene the start-up scene opens.
    /// </summary>
    private const int MENU_SCENE_INDEX = Initialization.DEFAULT_SCENE_INDEX;
    private const string ESSENTIALS_SCENE = "Essentials";
    private const string VICTORY_SCENE = "VictoryAnimation";
    private const string DEFEAT_SCENE = "DefeatAnimation";
    private const string ENDLESS_SCENE = "Endless";
    private const string MISSION_SCENE = "Mission";
    private const string SPECIAL_MISSION_SCENE = "SpecialMission";

    /// <summary>
    /// Raised when the loaded scenes start.
    /// </summary>
    public static event Action OnDoneHandler;

    [SerializeField]
    protected int _difficulty = 0;
    [SerializeField]
    protected int _currentMission = 1;
    [SerializeField]
    protected int _currentSpecialMission = 1;
    [SerializeField]
    protected int _currentCampaign = 1;

    protected List<AsyncOperation> _loading = new List<AsyncOperation>();

    /// <summary>
    /// 0 Easy, 1 Normal, 2 Hard.
    /// </summary>
    public int Difficulty
    {
        get { return _difficulty; }
    }

    public int CurrentMission
    {
        get { return _currentMission; }
    }

    public int CurrentSpecialMission
    {
        get { return _currentSpecialMission; }
    }

    /// <summary>
    /// From 1 to 7.
    /// </summary>
    public int CurrentCampaign
    {
        get { return _currentCampaign; }
    }

    public bool isSpecialMission { get; set; }

    public bool isDailyMission { get; set; }

    /// <summary>
    /// 1 or 2, the daily mission being played.
    /// </summary>
    public int dailyMissionNumber { get; set; }

    /// <summary>
    /// Set once the scenes are loaded; the game starts when the loading screen is done.
    /// </summary>
    public bool CanStartGame { get; set; }

    /// <summary>
    /// Whether the next load may show an ad; every load sets it back.
    /// </summary>
    public bool ShowAdvertisement { get; set; } = true;

    protected override void Ini()
    {
        if (Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        // The scene it starts in also starts once its loading screen is done.
        CanStartGame = true;

        EventManager.OnSetMission += EventManager_OnSetMission;
        EventManager.OnSetCampaign += EventManager_OnSetCampaign;
        EventManager.OnSetSpecialMission += EventManager_OnSetSpecialMission;
        EventManager.OnSetDifficulty += EventManager_OnSetDifficulty;
        EventManager.OnLoadMenu += EventManager_OnLoadMenu;
        EventManager.OnLoadNextMission += EventManager_OnLoadNextMission;
        EventManager.OnLoadNextSpecialMission += EventManager_OnLoadNextSpecialMission;
        EventManager.OnRestartMission += EventManager_OnRestartMission;
        EventManager.OnRestartEndless += EventManager_OnRestartEndless;
        EventManager.OnDifficultyCompleted += EventManager_OnDifficultyCompleted;
    }

    protected override void OnDestroy()
    {
        if (Instance == this)
        {
            EventManager.OnSetMission -= EventManager_OnSetMission;
            EventManager.OnSetCampaign -= EventManager_OnSetCampaign;
            EventManager.OnSetSpecialMission -= EventManager_OnSetSpecialMission;
            EventManager.OnSetDifficulty -= EventManager_OnSetDifficulty;
            EventManager.OnLoadMenu -= EventManager_OnLoadMenu;
            EventManager.OnLoadNextMission -= EventManager_OnLoadNextMission;
            EventManager.OnLoadNextSpecialMission -= EventManager_OnLoadNextSpecialMission;
            EventManager.OnRestartMission -= EventManager_OnRestartMission;
            EventManager.OnRestartEndless -= EventManager_OnRestartEndless;
            EventManager.OnDifficultyCompleted -= EventManager_OnDifficultyCompleted;
        }

        base.OnDestroy();
    }

    protected virtual void Update()
    {
        if (!CanStartGame)
            return;

        LoadingScreen loadingScreen = LoadingScreen.Instance;
        if (loadingScreen != null && loadingScreen.Progress < 1f)
            return;

        CanStartGame = false;
        if (OnDoneHandler != null)
            OnDoneHandler();
    }

    #region Mission context

    private void EventManager_OnSetMission(int mission)
    {
        _currentMission = mission;
        _currentCampaign = GetCampaign(mission);
        isSpecialMission = false;
        isDailyMission = false;
    }

    /// <summary>
    /// The campaign comes as an index from 0.
    /// </summary>
    private void EventManager_OnSetCampaign(int campaignIndex)
    {
        _currentCampaign = campaignIndex + 1;
    }

    private void EventManager_OnSetSpecialMission(int specialMission)
    {
        _currentSpecialMission = specialMission;
        isSpecialMission = true;
        isDailyMission = false;
    }

    private void EventManager_OnSetDifficulty(int difficulty)
    {
        _difficulty = Mathf.Clamp(difficulty, 0, 2);
    }

    /// <summary>
    /// The campaign whose levels hold the mission, or the current one if none does.
    /// </summary>
    private int GetCampaign(int mission)
    {
        for (int campaign = 1; campaign <= 7; campaign++)
        {
            if (Array.IndexOf(LevelManager.GetCampaignLevels(campaign), mission) >= 0)
                return campaign;
        }

        return _currentCampaign;
    }

    #endregion

    #region Scene flow

    private void EventManager_OnLoadMenu()
    {
        isDailyMission = false;
        BeginLoading();
        _loading.Add(SceneManager.LoadSceneAsync(MENU_SCENE_INDEX, LoadSceneMode.Single));
        StartCoroutine(WaitForScenes());
    }

    private void EventManager_OnLoadNextMission()
    {
        if (_currentMission >= LevelManager.LastLevelIndex)
        {
            EventManager_OnLoadMenu();
            return;
        }

        EventManager.SetMission(_currentMission + 1);
        LoadMission();
    }

    private void EventManager_OnLoadNextSpecialMission()
    {
        if (_currentSpecialMission >= LevelManager.LastSpecialMissionIndex)
        {
            EventManager_OnLoadMenu();
            return;
        }

        EventManager.SetSpecialMission(_currentSpecialMission + 1);
        LoadMission();
    }

    private void EventManager_OnRestartMission()
    {
        LoadMission();
    }

    private void EventManager_OnRestartEndless()
    {
        LoadEndless();
    }

    /// <summary>
    /// The last mission of this difficulty (or a daily mission) is done: back to the menu.
    /// </summary>
    private void EventManager_OnDifficultyCompleted()
    {
        EventManager_OnLoadMenu();
    }

    public void LoadEndless()
    {
        isSpecialMission = false;
        isDailyMission = false;
        LoadScenes(GetLevelScene(1), ESSENTIALS_SCENE, VICTORY_SCENE, DEFEAT_SCENE, ENDLESS_SCENE);
    }

    /// <summary>
    /// Loads the result animation scenes again, so they play from the start.
    /// </summary>
    public void ReloadAnimationScenes()
    {
        ReloadScene(VICTORY_SCENE);
        ReloadScene(DEFEAT_SCENE);
    }

    /// <summary>
    /// Loads the current mission, or the current special mission.
    /// </summary>
    protected void LoadMission()
    {
        if (isSpecialMission)
        {
            LoadScenes(GetLevelScene(1), ESSENTIALS_SCENE, VICTORY_SCENE, DEFEAT_SCENE, SPECIAL_MISSION_SCENE + _currentSpecialMission);
        }
        else
        {
            MissionBriefing.SetMissionLevel(_currentMission);
            LoadScenes(GetLevelScene(_currentMission), ESSENTIALS_SCENE, VICTORY_SCENE, DEFEAT_SCENE, MISSION_SCENE + _currentMission);
        }
    }

    /// <summary>
    /// The terrain scene a mission plays on.
    /// </summary>
    protected string GetLevelScene(int mission)
    {
        if (mission <= 28)
            return "Level_Scene";
        if (mission <= 35)
            return "CampaignBulge";

        return "CampaignBaltics";
    }

    /// <summary>
    /// The first scene replaces the loaded ones, the others are added. The game starts when all
    /// are in and the loading screen is done.
    /// </summary>
    protected void LoadScenes(params string[] scenes)
    {
        BeginLoading();
        for (int i = 0; i < scenes.Length; i++)
        {
            _loading.Add(SceneManager.LoadSceneAsync(scenes[i], i == 0 ? LoadSceneMode.Single : LoadSceneMode.Additive));
        }

        StartCoroutine(WaitForScenes());
    }

    /// <summary>
    /// Shows the loading screen (a fake load when an ad may show) and drops the running load.
    /// </summary>
    private void BeginLoading()
    {
        // A paused result screen must not keep the next scenes paused.
        Time.timeScale = 1f;
        CanStartGame = false;

        LoadingScreen loadingScreen = LoadingScreen.Instance;
        if (loadingScreen != null)
        {
            Account account = Singleton<Account>.Instance;
            if (ShowAdvertisement && account != null && account.CanShowAd)
                loadingScreen.LoadFake(true);
            else
                loadingScreen.ShowLoadingScreen();
        }
        ShowAdvertisement = true;

        StopAllCoroutines();
        _loading.Clear();
    }

    private IEnumerator WaitForScenes()
    {
        for (int i = 0; i < _loading.Count; i++)
        {
            while (_loading[i] != null && !_loading[i].isDone)
                yield return null;
        }

        _loading.Clear();
        CanStartGame = true;

        if (LoadingScreen.Instance != null)
            LoadingScreen.Instance.LoadingReady(true);
    }

    private void ReloadScene(string scene)
    {
        if (SceneManager.GetSceneByName(scene).isLoaded)
            SceneManager.UnloadSceneAsync(scene);

        SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
    }

    #endregion
}
