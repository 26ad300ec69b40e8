/*
 * Marks user data for reset, then reloads the user loading scene.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class SettingsWindow : MonoBehaviour
{

	public void reset_player_data()
	{
		UserData.resetData = true;
		Application.LoadLevel("UserLoadingScene");
	}
}
