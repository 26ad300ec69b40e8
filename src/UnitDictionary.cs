using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Least-recently-used cache of instantiated UnitData prefabs. The most recent entry sits at the
/// end of unitDictionary, and the oldest is evicted past maxUnitLoadLimit.
/// </summary>
public class UnitDictionary : MonoBehaviour
{
	struct DictionarySlotObj {
		public string unitName;
		public UnitData unitData;
	}

	[System.Serializable]
	public struct UnitDataMapper {
		public string unitID;
		public string unitName;
        public string normalName;
        public int rarity;
        public UnitData.TankTypes tankType;
	}

	public static UnitDictionary unitDictionaryRef;
	List<DictionarySlotObj> unitDictionary;
	public List<UnitData> unitDataList;
	public List<UnitDataMapper> unitDataMapper;
	Dictionary<string, UnitDataMapper> unitDataDictionary;

	public static int maxUnitLoadLimit = 30; //Note: max load limit is 30 units for now, but this can be changed.

	/// <summary>
	/// When unitIDs repeat, the later mapper entry wins. get_quick_info throws KeyNotFoundException
	/// for an ID not listed here.
	/// </summary>
	void Start(){
		unitDataDictionary = new Dictionary<string, UnitDataMapper>();

		for(int i  = 0; i < unitDataMapper.Count; i++){
			unitDataDictionary[unitDataMapper[i].unitID] = unitDataMapper[i];
		}
	}

    public UnitDataMapper get_quick_info(string unitID){ //this is for unit collection panel (faster response in loadiong)
        return unitDataDictionary[unitID];
    }

	/// <summary>
	/// Index 0 is the least recently used entry. Its instance is destroyed before the bundle
	/// resource for its ID is unloaded.
	/// </summary>
	void unload_unit_data(){ //this unloads the oldest data when there are more than 'maxLoadLimit' unit prefabs loaded.
		string unitIDToUnload = unitDictionary[0].unitName;
		Destroy(unitDictionary[0].unitData.gameObject); //destroy object
		unitDictionary.RemoveAt(0);

		AssetBundleLoadManager.bundleManager.unload_resource_obj(unitIDToUnload);
	}

	public void initialize_dictionary(){
		unitDictionary = new List<DictionarySlotObj>();
	}

	public UnitData get_unit_data(string unitID){ //gets the desired unitData from the dictionary. If there is no saved unit, then load.

        if(string.IsNullOrEmpty(unitID)){
            return null;
        }

		if(unitDictionary == null){
			initialize_dictionary();
		}

		//attempt to find the unit data within the dictionary queue (older data gets 1st outpost'ed)
		int o_index = unitDictionary.FindIndex(x => x.unitName == unitID);

		// Moving the hit to the end marks it most recently used.
		if(o_index >= 0){	//found the index where your desired unitID is within the dictionary queue
			DictionarySlotObj tempDicSlot = unitDictionary[o_index];

			unitDictionary.RemoveAt(o_index);
			unitDictionary.Add(tempDicSlot);

			return unitDictionary[unitDictionary.Count - 1].unitData;

		} else { //No unit data found within the unit queue. attempt to load the unit data from the prefab folder.
			// check_unit_exists leaves the requested unit as the last entry, whether it was found
			// or newly loaded.
			if(check_unit_exists(unitID) == true){ //return the newly queued unit data (make sure that this unit exists!)
				return unitDictionary[unitDictionary.Count - 1].unitData;
			} else { //in this case, unit id must be wrong, since the unit has not been found
				return null; 
			}
		}
	}

	/// <summary>
	/// unitDictionary must exist first, through get_unit_data, initialize_dictionary or
	/// initialize_game_loading.
	/// </summary>
	public bool check_unit_exists(string unitID){ //re-route, stops the 'unit does exist, but returns null'
		//attempt to find the unit data within the dictionary queue (older data gets 1st outpost'ed)
		int o_index = unitDictionary.FindIndex(x => x.unitName == unitID);
		if(o_index >= 0){	//found the index where your desired unitID is within the dictionary queue
			DictionarySlotObj tempDicSlot = unitDictionary[o_index];

			unitDictionary.RemoveAt(o_index);
			unitDictionary.Add(tempDicSlot);

			return true;

		} else { //No unit data found within the unit queue. attempt to load the unit data from the prefab folder.

            GameObject loadObj = (GameObject) AssetBundleLoadManager.bundleManager.load_resource_obj(unitID, "Assets/Prefabs/InGameObject/UnitData/" + unitID, unitID);

            if(loadObj == null){
                return false;
            }

            GameObject gameObj = Instantiate(loadObj);
			gameObj.name = loadObj.name;

			gameObj.transform.parent = transform; //must be done before calling GetComponent/Object

			DictionarySlotObj newSlotObj = new DictionarySlotObj {
				unitName = unitID,
				unitData = gameObj.GetComponent<UnitData>()
			};

			unitDictionary.Add(newSlotObj);

			// Eviction runs after the add and removes index 0, so the unit just loaded is never
			// the one evicted.
			if(unitDictionary.Count > maxUnitLoadLimit){
				unload_unit_data();
			}

			return true;
		}
	}

	public void initialize_game_loading(){
		if(unitDictionary == null){
			initialize_dictionary();
		}

        // Callers reach get_unit_data through unitDictionaryRef, which stays null until this runs.
        unitDictionaryRef = this;
	}
}
