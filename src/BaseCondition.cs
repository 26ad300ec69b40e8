/*
 * Condition component whose check always passes; it holds no state.
 */
using UnityEngine;

[System.Serializable]
public class BaseCondition : MonoBehaviour {
    public BaseCondition()
    {

    }

    public bool check_condition()
    {
        return true;
    }
}
