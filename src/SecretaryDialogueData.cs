using System.Collections.Generic;
using UnityEngine;

//The secretary's lines, read from the dialogue text of the tank she stands for (UnitData.myData.dialogueData).
//Text format: one line per message, "TAG:message"; a tag may have several messages, one is picked at random.
//Tags the game asks for: TAP, ANNOYED, and the tags of GameData.messageList. Blank lines and lines starting with // are skipped.
public class SecretaryDialogueData : MonoBehaviour
{
    Dictionary<string, List<string>> dialogueLines = new Dictionary<string, List<string>>();

    public bool TextLoaded { get; private set; }

    public void parse_dialogue_message(TextAsset dialogueText)
    {
        dialogueLines.Clear();

        string[] lines = dialogueText.text.Split(new char[] { '\n', '\r' });
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            int separator = line.IndexOf(':');
            if (line.Length == 0 || line.StartsWith("//") || separator <= 0)
            {
                continue;
            }

            string tag = line.Substring(0, separator).Trim();
            if (!dialogueLines.ContainsKey(tag))
            {
                dialogueLines[tag] = new List<string>();
            }
            dialogueLines[tag].Add(line.Substring(separator + 1).Trim());
        }

        TextLoaded = true;
    }

    //One of the messages of that tag, or an empty text when there is none
    public string get_dialogue_text(string tag)
    {
        List<string> messages;
        if (!dialogueLines.TryGetValue(tag, out messages))
        {
            return string.Empty;
        }

        return messages[Random.Range(0, messages.Count)];
    }

    //Forgets the loaded text (the secretary may have changed): the next message parses it again
    public void flush_dialogue()
    {
        dialogueLines.Clear();
        TextLoaded = false;
    }
}
