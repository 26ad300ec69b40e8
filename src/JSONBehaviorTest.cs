/*
 * Builds an empty SimpleJSON object, reads jsonData.testVal from it as a bool and logs which
 * branch ran.
 */
using UnityEngine;
using SimpleJSON;

public class JSONBehaviorTest : MonoBehaviour {
    void Start () {
        JSONNode testObj = new JSONClass();

        if (testObj["jsonData"]["testVal"].AsBool){
            Debug.Log("Output true");
        } else {
            Debug.Log("Output false");
        }
    }

    void Update () {
		
	}
}
