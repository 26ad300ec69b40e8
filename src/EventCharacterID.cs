/*
 * Maps character IDs to display data, with the name in the current language. Each CharacterData's
 * nameTable holds one line per language. initialize_dictionary splits it, drops empty lines and
 * takes the line at index UserData.curLanguage. The lookup is built in Start or on the first
 * get_character_list call, whichever comes first, and is never rebuilt, so a later language change
 * keeps the old names.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventCharacterID : MonoBehaviour
{
    [System.Serializable]
    public struct CharacterData
    {
        public string characterID;
        public TextAsset nameTable;
        public Sprite characterPortrait;
        public Sprite smallCharacterPortrait;
    }

    [System.Serializable]
    public struct ParsedCharacterData
    {
        public string characterID;
        public string characterName;
        public Sprite characterPortrait;
        public Sprite smallCharacterPortrait;
    }
    public List<CharacterData> characterData;

    private Dictionary<string, ParsedCharacterData> characterDictionary;

    private string[] parse_name_table(TextAsset nameTable)
    {
        // Splitting on both characters turns a CR LF pair into an empty piece, which the filter
        // below removes, so either line ending works. A deliberately blank line is removed too,
        // which shifts every later language up one index.
        string[] nameTableArray = nameTable.text.Split(new char[] {'\n', '\r' });
        List<string> list = new List<string>();

        for (int i = 0; i < nameTableArray.Length; i++)
        {
            if (nameTableArray[i].Length > 0)
            {
                list.Add(nameTableArray[i]);
            }
        }


        return list.ToArray();
    }
    
    private void initialize_dictionary()
    {
        characterDictionary = new Dictionary<string, ParsedCharacterData>();
        for (int counter = 0; counter < characterData.Count; counter ++)
        {
            ParsedCharacterData addData = new ParsedCharacterData();

            addData.characterID = characterData[counter].characterID;
            addData.characterName = parse_name_table(characterData[counter].nameTable)[(int)UserData.curLanguage];
            addData.characterPortrait = characterData[counter].characterPortrait;
            addData.smallCharacterPortrait = characterData[counter].smallCharacterPortrait;

            // A repeated characterID makes Dictionary.Add throw.
            characterDictionary.Add(addData.characterID, addData);
        }


    }

    private void Start()
    {
        if (characterDictionary == null)
            initialize_dictionary();
    }

    public List<ParsedCharacterData> get_character_list(string[] characterID)
    {
        if (characterDictionary == null)
            initialize_dictionary();
        List<ParsedCharacterData> dataList = new List<ParsedCharacterData>();
        for (int counter = 0; counter < characterID.Length; counter++)
        {
            Debug.Log(characterID[counter]);
            // An unknown ID throws KeyNotFoundException rather than being skipped.
            dataList.Add(characterDictionary[characterID[counter]]);
        }
        return dataList;
    }
}
