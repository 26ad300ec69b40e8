using UnityEngine;

[System.Serializable]
public class BehaviorNode {
    //Helps us describe in unity how this behavior works
    public string behaviorDescription;

    protected CharacterBaseBehavior baseCharacter;
    protected CharacterController charController;

    public BehaviorNode()
    {

    }

    /// <summary>
    /// This must run before initialize_node or run_behavior_node, because those rely on
    /// baseCharacter and charController being set here.
    /// </summary>
    public virtual void install_node(CharacterBaseBehavior inBaseCharacter)
    {
        baseCharacter = inBaseCharacter;
        charController = baseCharacter.gameObject.GetComponent<CharacterController>();
    }

    //This is meant to set some info up overriden by inheriting class. This will be called when the root sets or changes it's current node
    public virtual void initialize_node()
    {

    }

    //Return true if we should end the node
    public virtual bool run_behavior_node()
    {
        // The base node reports done straight away, so subclasses must override this to keep
        // running.
        return true;
    }
}
