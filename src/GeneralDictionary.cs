using System.Collections.Generic;
using UnityEngine;

//Dictionary of all generals, found by their ID (the name of their GeneralData object).
public class GeneralDictionary : MonoBehaviour
{
    public static GeneralDictionary genDictAcc;

    public List<GeneralData> generalList;

    void Awake(){
        genDictAcc = this;
    }

    //returns the general with this ID, or null when there is none
    public GeneralData get_general_data(string generalID){
        if(string.IsNullOrEmpty(generalID) || generalList == null){
            return null;
        }

        for(int i = 0; i < generalList.Count; i++){
            if(generalList[i] != null && generalList[i].name == generalID){
                return generalList[i];
            }
        }

        return null;
    }
}
