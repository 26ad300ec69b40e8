using UnityEngine;
using UnityEngine.UI;

public class UserDataInitializer : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{
		// Loads the user's option settings when this component starts.
		UserData.load_user_option();
	}
}
