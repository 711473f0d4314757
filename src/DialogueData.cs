using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lines of one dialogue, such as a mission briefing.
/// </summary>
public class DialogueData : ScriptableObject
{
    [System.Serializable]
    public class DialogueLine
    {
        [TextArea]
        public string Text;
    }

    [System.Serializable]
    public class DialogueLines
    {
        public List<DialogueLine> Dialogues = new List<DialogueLine>();
    }

    public DialogueLines Dialogue = new DialogueLines();
}
