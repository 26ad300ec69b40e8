using System.Collections.Generic;
using UnityEngine;

public class LanguageManager : MonoBehaviour {
    static Dictionary<string, string> mapLangID;

    /// <summary>
    /// Returns the mapped text for textID, or an empty string when no entry exists.
    /// </summary>
    public static string GetText(string textID, string retText){
        if(mapLangID.ContainsKey(textID)){
            return mapLangID[textID];
        } else {
            return string.Empty;
        }
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
