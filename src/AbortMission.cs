using UnityEngine;
using WelbeVel;
using WelbeVel.UI;

/// <summary>
/// Quit button for the mission.
/// </summary>
public class AbortMission : MonoBehaviour
{
    public void OnAbortButton()
    {
        // The mission is aborted before the menu loads, so listeners see the abort while the
        // mission scene still exists.
        MissionEvents.AbortMission();
        EventManager.LoadMenu();
    }
}
