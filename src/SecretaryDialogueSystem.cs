/*
 * Shows the secretary's chat messages in a bubble that grows upward with each line. Dialogue text
 * is parsed on first use from the dialogue data of the first equipped unit of the main deck's
 * general. get_next_text prefers queued GameData.messageList tags and otherwise shows TAP lines,
 * switching to ANNOYED after repeated taps. add_message and remove_message resize the bubble
 * through calculate_box. Update watches how many text boxes exist to fade the bubble images in or
 * out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SecretaryDialogueSystem : MonoBehaviour {

	public Text dialogueTextDisplay;  //obsolete
	public SecretaryDialogueData dialogueData;
	public UnitDictionary unitDictionary;
	/// <summary>
	/// Counts TAP lines since the last queued message. After six taps it exceeds 5, and ANNOYED
	/// then repeats until a queued message resets it.
	/// </summary>
	private int dialogueTracker = 0;
	
	//Message Box Management
	private RectTransform boxController;

	//Total amount of size that we have used
	private float totalBoxSize = 0;
	public Transform textBoxHolder;
	public Transform textGenPos;
	public GameObject textBoxPrefab;

	public Transform topBubbleObj;

	//On Off Movement
	private bool showSecretary = false;
	public Transform offScreenPos;
	public Transform onScreenPos;
	public Image secretaryPortrait;


	public Image[] bubbleImg;
	private bool windowOff = true;
	public float fadeDuration;

	private struct DynamicTextBox {
		public RectTransform rectTransform;
		public float messageTextBoxWidth;
	}

	public void display_dialogue_text(string dialogueTag){
		if (!dialogueData.TextLoaded) {
			dialogueData.parse_dialogue_message (unitDictionary.get_unit_data (UserData.generals [UserData.mainDeckNum].equippedSaveData [0].tankID).myData.dialogueData);
		}

		add_message(dialogueData.get_dialogue_text (dialogueTag));
	}

	public void get_next_text(){
		//Check if we have start quest chatter or scouting results, else generate random chatter
		if (GameData.messageList.Count > 0) {
			dialogueTracker = 0;
			display_dialogue_text (GameData.messageList [0].messageTag);
			GameData.messageList.RemoveAt (0);
		} else {	
			//check for annoyance status
			if (dialogueTracker > 5) {
				display_dialogue_text ("ANNOYED");
			} else {
				display_dialogue_text ("TAP");
				dialogueTracker++;
			} 
		}
	}


	public void add_message(string textToAdd){
		if (boxController == null) {
			boxController = GetComponent<RectTransform> ();
		}

		GameObject curText = Instantiate (textBoxPrefab, textGenPos.position, Quaternion.identity);
		curText.GetComponent<Text> ().text = textToAdd;

		curText.GetComponent<SecretaryTextMessage> ().dialogueSystem = this;
		curText.transform.parent = textBoxHolder;
		curText.transform.localScale = new Vector3 (1, 1, 1);
		// Adds the text's preferred height plus 5 of padding; remove_message subtracts the same
		// amount, which returns the bubble to its earlier size only if the text's height has not
		// changed.
		Rect newRect = calculate_box (boxController.rect, curText.GetComponent<Text> ().preferredHeight + 5);
		boxController.localPosition = newRect.center;
		boxController.sizeDelta = new Vector2 (newRect.width, newRect.height);
	}

	public void remove_message(Text textToRemove){
		Rect newRect = calculate_box (boxController.rect, -textToRemove.preferredHeight - 5);
		boxController.localPosition = newRect.center;
		boxController.sizeDelta = new Vector2 (newRect.width, newRect.height);
		Destroy (textToRemove.gameObject);
	}

	/// <summary>
	/// IMPORTANT NOTE: DISPLAY TEXT MUST BE CALLED BEFORE CALLING THIS METHOD
	/// </summary>
	/// <returns>The box.</returns>
	/// <param name="curRect">Current rect.</param>
	/// <param name="newTextHeight">New text height.</param>
	private Rect calculate_box (Rect curRect, float newTextHeight){
		// Changes the height by the given amount and moves the centre up by half of it from this
		// transform's position, so the bottom edge stays put. The holder moves up only when a
		// message is added. The top bubble sits half the box height plus half its own height above
		// the centre.
		Rect newRect = curRect;

		newRect.height = newRect.height + newTextHeight;

		//Make it grow upwards
		Vector3 boxLocalPos = transform.localPosition;
		boxLocalPos.y += newTextHeight/2;
		newRect.center = boxLocalPos;

		//Newly added message from bottom to top
		if (newTextHeight > 0) {
			textBoxHolder.transform.localPosition += Vector3.up * newTextHeight;
		}

		Vector3 topBoxPos = newRect.center;

		//The new center plus the size of the box up top and bottom
		topBubbleObj.transform.localPosition = topBoxPos + 1 * newRect.height * Vector3.up  / 2 + 1 * topBubbleObj.GetComponent<RectTransform>().rect.height * Vector3.up / 2;

		return newRect;
	}

	public void display_secretary(){
		// The portrait and dialogue are refreshed only while showSecretary is false; a line is
		// shown either way.
		if (!showSecretary) {
			Debug.Log(UserData.generals [UserData.mainDeckNum].equippedSaveData [0].tankID);
			secretaryPortrait.sprite = unitDictionary.get_unit_data (UserData.generals [UserData.mainDeckNum].equippedSaveData [0].tankID).TankPortraitXL;
			dialogueData.flush_dialogue ();
		}

		get_next_text ();
	}

	public void touch_detected(){
		get_next_text ();
	}

	void Start(){
		display_secretary ();
	}

	void Update(){
		// windowOff flips as soon as a fade coroutine starts, so each transition starts one fade.
		// StopAllCoroutines ends any opposite fade still running.
		if (windowOff) {
			if (textBoxHolder.childCount > 0) {
				StopAllCoroutines ();
				StartCoroutine (fade_in_message_window ());
			}
		} else {
			if (textBoxHolder.childCount == 0) {
				StopAllCoroutines ();
				StartCoroutine (fade_out_message_window ());
			}
		}
	}

	IEnumerator fade_in_message_window(){
		windowOff = false;
		for (int ctr = 0; ctr < bubbleImg.Length; ctr++) {
			bubbleImg [ctr].enabled = true;
		}

		// The fade starts from the first image's current alpha, so an interrupted fade carries on
		// from where it stopped. It reaches full opacity after about fadeDuration seconds.
		Color myColor = bubbleImg [0].color;
		while (myColor.a < 1) {
			myColor.a += Time.deltaTime / fadeDuration;

			for(int ctr = 0; ctr < bubbleImg.Length; ctr++){
				bubbleImg[ctr].color = myColor;
			}

			yield return null;
		}
	}

	IEnumerator fade_out_message_window(){
		windowOff = true;

		Color myColor = bubbleImg [0].color;
		while (myColor.a > 0) {
			myColor.a -= Time.deltaTime / fadeDuration;
			for (int ctr = 0; ctr < bubbleImg.Length; ctr++) {
				bubbleImg [ctr].color = myColor;
			}
			yield return null;
		}
		// The images are disabled only after the alpha has reached 0.
		for (int ctr = 0; ctr < bubbleImg.Length; ctr++) {
			bubbleImg [ctr].enabled = false;
		}
	}
}
