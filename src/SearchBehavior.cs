using UnityEngine;
using System.Collections;

//Holds a list of characters... will search all.. Create a list of characters for the queue to work with, no need to search one by one
[System.Serializable]
public class SearchBehavior : BehaviorNode {

    private int range;  //Range of how far it can Find
    private bool checkingEnemy;

    public override void install_node(CharacterBaseBehavior inBaseCharacter)
    {
        base.install_node(inBaseCharacter);
        // Each install starts another coroutine on baseCharacter, which runs every frame for as
        // long as that object lives.
        baseCharacter.StartCoroutine(check_enemy());
    }

    /// <summary>
    /// Once there are three items... stop and wait for one to be removed
    /// </summary>
    /// <returns></returns>
    private IEnumerator check_enemy()
    {
        while (true)
        {
            // Scanning happens only while fewer than 3 targets are queued.
            if (baseCharacter.targetQueue.Count < 3)
            {
               
                for (int i = 0; i < baseCharacter.targetListHolder.Count; i++)
                {
                   
                }
            }



            yield return null;
        }
	}
}
