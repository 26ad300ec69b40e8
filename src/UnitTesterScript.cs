/*
 * Sets up a two-unit duel to test one UnitData. Start loads up to two prefabs named in the unit's
 * object list from the unit object bundle and places them at z = -2 and z = 2. It gives both the
 * same combat data and locks each unit onto the other. Update then runs both units by hand through
 * update_unit every frame and counts testDuration down, so the pair fights without the normal
 * combat loop.
 */
using UnityEngine;

public class UnitTesterScript : MonoBehaviour {
    public bool testAbility;
    public UnitData charUnitData;
    public CharacterBaseBehavior char1Model;
    public CharacterBaseBehavior char2Model;
	
	public float testDuration;
    private int testCtr = 0;

	void Start () {
        //Setup first model/////////////////////
        GameObject firstModel = (GameObject)AssetBundleLoadManager.bundleManager.load_resource_obj("unit_object_data", 
                        "Assets/Prefabs/InGameObject/UnitPrefabObj", 
                        charUnitData.myData.unitObjectNameList[0]);
        
        GameObject secondModel;
        Vector3 initialPosition;
        //Instantiate models, use the as the position
        if(charUnitData.myData.unitObjectNameList.Count >= 2){
            secondModel = (GameObject)AssetBundleLoadManager.bundleManager.load_resource_obj("unit_object_data", 
                                    "Assets/Prefabs/InGameObject/UnitPrefabObj", 
                                    charUnitData.myData.unitObjectNameList[1]);
        } else {
            //Fallback to 1st model
            secondModel = firstModel;
        }

        // Instantiate makes a separate copy each time, so two live units exist even when both come
        // from firstModel.
        char1Model = GameObject.Instantiate(firstModel, new Vector3(0f, 0f,- 2f), Quaternion.identity).GetComponent<CharacterBaseBehavior>();
        char1Model.initialize_unit_testing();
        // Both sides get the identical UnitData and the same second argument, so the duel pits the
        // unit against a copy of itself.
        char1Model.set_combat_data(charUnitData, 5);
        
        char2Model = GameObject.Instantiate(secondModel, new Vector3(0f, 0f, 2f), Quaternion.identity).GetComponent<CharacterBaseBehavior>();
        char2Model.initialize_unit_testing();
        char2Model.set_combat_data(charUnitData, 5);

        //Temp stuff for testing
        char1Model.targetLockedOn = char2Model;
        char2Model.targetLockedOn = char1Model;
	}

	void Update () {
        // testDuration counts down in seconds of scaled game time.
        testDuration -= Time.deltaTime;
        
        char1Model.update_unit();
        
        char2Model.update_unit();

        if(testDuration <= 0){

        }
	}
}
