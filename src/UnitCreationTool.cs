/*
 * Holds lists of units grouped by type and tier, plus trackers that pair a value with a modified
 * flag, and builds unit IDs from curUnitCounter. get_unit_id returns T followed by the counter
 * zero-padded to eight digits. It uses get_num_of_digits to size the padding.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitCreationTool :  MonoBehaviour
{

    // STUB: These are used for updating unit data only
    [System.Serializable]
    public struct UnitIDNameRef
    {
        public string unitID;
        public string unitName;
        public UnitData unitData;
    }
    [System.Serializable]
    public struct UnitTierList
    {
        public string description;
        public List<UnitIDNameRef> unitList;
    }

    [System.Serializable]
    public struct UnitTypeList
    {
        public string description;
        public List<UnitTierList> unitTierRef;
    }

    [System.Serializable]
    public struct CustomIntTracker
    {
        public bool valueModified;
        public int value;
    }

    [System.Serializable]
    public struct CustomStringTracker
    {
        public bool valueModified;
        public string value;
    }

    [System.Serializable]
    public struct CustomFloatTracker
    {
        public bool valueModified;
        public float value;
    }

    [System.Serializable]
    public struct CustomSpriteTracker
    {
        public bool valueModified;
        public Sprite value;
    }
    public List<UnitTypeList> unitStorageStruct;
    public int curUnitCounter;
    public UnitData selectedUnitData;
    public GameObject emptyUnitPrefab;



    private int get_num_of_digits(int num)
    {
        int ctr = 0;
        // Zero has no digits to divide off, so it is counted as one.
        if(num == 0)
        {
            return 1;
        }
        // Counts digits by dividing by ten until zero: 305 takes three steps and returns 3.
        while(num!=0)
        {
            num /= 10;
            ctr++;
            Debug.Log(num);
        }

        Debug.Log(ctr);
        return ctr;
    }

    public string get_unit_id()
    {
        string ret = "T";
        int size = get_num_of_digits(curUnitCounter);
        // Pad
        for (int i = 0; i < (8 - size); i++)
        {
            ret += "0";
        }
        // append number
        for (int i = curUnitCounter; i != 0; i /= 10)
        {
            // Each digit, lowest first, is inserted at the same index, pushing earlier digits
            // right: for 42 the string T000000 becomes T0000002, then T00000042.
            ret = ret.Insert(9 - size, (i % 10).ToString());
        }
        return ret;
    }

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
}
