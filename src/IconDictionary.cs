/*
 * Serves sprites by icon ID from an inspector list, which is indexed into a dictionary at Start;
 * Start also publishes this component through CurInstance.
 */
using System.Collections.Generic;
using UnityEngine;

public class IconDictionary : MonoBehaviour {
    private static IconDictionary curInstance;

    [System.Serializable]
    public struct IconItem
    {
        public string iconID;
        public Sprite iconSprite;
    }

    public List<IconItem> iconList;
    //Key = iconID, Value = iconSprite
    private Dictionary<string, IconItem> iconDictionary;

    /// <summary>
    /// Null until Start has run on this component.
    /// </summary>
    public static IconDictionary CurInstance { get { return curInstance; } }

	public Sprite GetIcon(string iconName)
    {
        if (iconDictionary.ContainsKey(iconName))
        {
            return iconDictionary[iconName].iconSprite;
        }else
        {
            // Unknown IDs log an error and return null rather than throwing.
            Debug.LogError("Sprite " + iconName + " does not exist!");
            return null;
        }
    }

    void initialize_dictionary()
    {
        curInstance = this;
        iconDictionary = new Dictionary<string, IconItem>();
        for (int i = 0; i < iconList.Count; i++)
        {
            // Indexer assignment lets a repeated ID overwrite, so the last entry wins.
            iconDictionary[iconList[i].iconID] = iconList[i];
        }
    }

    private void Start()
    {
        initialize_dictionary();
    }

    // Update is called once per frame
    void Update ()
    {		
	}
}
