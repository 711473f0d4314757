/*
 * Shows one database commander: CommanderData reads the entry at index from the database on every
 * access, UnLocked toggles the lock marker, and SetCommanderUI writes a commander's name.
 */
using UnityEngine;
using UnityEngine.UI;
using WelbeVel;

/// <summary>
/// Shows a commander of the database: his name and whether he is locked.
/// </summary>
public class CommanderBase : MonoBehaviour
{
    public Text NameText;
    public GameObject LockedObject;

    public int index { get; set; }

    public CommanderDataObject CommanderData
    {
        get
        {
            // The getter itself does no range check on index.
            return Singleton<Database>.Instance.Commanders[index];
        }
    }

    public void UnLocked(bool unlocked, CommanderDataObject commanderData)
    {
        if (LockedObject != null)
        {
            // The marker shows only while the commander is locked.
            LockedObject.SetActive(!unlocked);
        }
    }

    public void SetCommanderUI(CommanderDataObject commanderData)
    {
        if (NameText != null && commanderData != null)
        {
            NameText.text = commanderData.name;
        }
    }
}
