/*
 * Base button action that does nothing unless overridden.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallCardButtonFunction : MonoBehaviour
{
	public virtual void run_button_actions()
    {

    }
}
