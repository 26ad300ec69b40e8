/*
 * Lets the Escape key click the referenced back button, but only while that button component is
 * enabled and interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BackButtonMapper : MonoBehaviour
{
    public Button backButtonRef;	
	// Update is called once per frame
	void Update ()
    {
        if (backButtonRef.enabled && backButtonRef.interactable && Input.GetKeyDown(KeyCode.Escape))
            backButtonRef.OnPointerClick(new PointerEventData(EventSystem.current));
		
	}
}
