using System;
using UnityEngine;

/// <summary>
/// Events of the running mission. The mission registers its data when it starts; when it ends the
/// finish screens of the matching result (MissionFinishUI.FailType) are filled with that data.
/// </summary>
public static class MissionEvents
{
    public static event Action OnMissionBegin;
    public static event Action OnMissionComplete;
    public static event Action OnSpecialMissionComplete;
    public static event Action OnMissionFail;
    public static event Action OnObjectiveComplete;
    public static event Action OnNewObjectiveBegin;
    public static event Action OnExternalFailMission;
    public static event Action OnExternalCompleteMission;
    public static event Action OnAbortMission;

    /// <summary>
    /// Completes the active EnableGameObjectsCondition.
    /// </summary>
    public static event Action OnClearEnableGameObjectsCondition;

    private static Mission.MissionData _missionData;
    private static SpecialMission.MissionData _specialMissionData;

    public static void RegisterMissionData(Mission.MissionData data)
    {
        _missionData = data;
        _specialMissionData = null;
    }

    public static void RegisterSpecialMissionData(SpecialMission.MissionData data)
    {
        _specialMissionData = data;
        _missionData = null;
    }

    public static void MissionBegin()
    {
        if (OnMissionBegin != null)
            OnMissionBegin();
    }

    public static void MissionComplete()
    {
        if (OnMissionComplete != null)
            OnMissionComplete();

        // Unlocks are saved before the finish screen reads them.
        EventManager.MissionComplete();
        ShowFinishScreens(MissionFinishUI.eFailType.Complete);
    }

    public static void SpecialMissionComplete()
    {
        if (OnSpecialMissionComplete != null)
            OnSpecialMissionComplete();

        EventManager.MissionComplete();
        ShowFinishScreens(MissionFinishUI.eFailType.Complete);
    }

    public static void MissionFail()
    {
        if (OnMissionFail != null)
            OnMissionFail();

        ShowFinishScreens(MissionFinishUI.eFailType.Failed);
    }

    public static void ObjectiveComplete()
    {
        if (OnObjectiveComplete != null)
            OnObjectiveComplete();
    }

    public static void NewObjectiveBegin()
    {
        if (OnNewObjectiveBegin != null)
            OnNewObjectiveBegin();
    }

    public static void ExternalFailMission()
    {
        if (OnExternalFailMission != null)
            OnExternalFailMission();
    }

    public static void ExternalCompleteMission()
    {
        if (OnExternalCompleteMission != null)
            OnExternalCompleteMission();
    }

    /// <summary>
    /// The player quits the mission; it is neither won nor lost.
    /// </summary>
    public static void AbortMission()
    {
        _missionData = null;
        _specialMissionData = null;

        if (OnAbortMission != null)
            OnAbortMission();
    }

    public static void ClearEnableGameObjectsCondition()
    {
        if (OnClearEnableGameObjectsCondition != null)
            OnClearEnableGameObjectsCondition();
    }

    /// <summary>
    /// Fills every active finish screen of this result with the registered mission data.
    /// </summary>
    private static void ShowFinishScreens(MissionFinishUI.eFailType result)
    {
        MissionFinishUI[] screens = UnityEngine.Object.FindObjectsOfType<MissionFinishUI>();
        for (int i = 0; i < screens.Length; i++)
        {
            if (screens[i].FailType != result)
                continue;

            if (_missionData != null)
                screens[i].ShowMissionFinishScreen(_missionData);
            else if (_specialMissionData != null)
                screens[i].ShowSpecialMissionFinishScreen(_specialMissionData);
        }
    }
}
