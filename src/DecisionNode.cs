using UnityEngine;

[System.Serializable]
public class DecisionNode {
    //There should be at least one
    public BaseCondition[] nodeConditions;
    //this should never be null, otherwise your character will never run this script
    public BehaviorNode behavior;

    public DecisionNode()
    {
    }
}
