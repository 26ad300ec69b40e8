using UnityEngine;

//Overworld tutorial. The screens read the current tutorial step from tutorialSystemMessage (null or empty: no tutorial running).
public class OVTutorialSystem : MonoBehaviour {

	public static string tutorialSystemMessage;
}
