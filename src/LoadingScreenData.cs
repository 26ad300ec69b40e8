/*
 * Holds the background, icon and tip text for one loading screen.
 */
using UnityEngine;

public class LoadingScreenData : MonoBehaviour {

	public Sprite background;
    public Sprite icon;

    public string tipTitle;

    public string sentenceTip;

}
