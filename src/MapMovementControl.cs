using UnityEngine;

public class MapMovementControl : MonoBehaviour {

	//Broke down all the mouse motions into x and y
	private float timeHeld;
	private float movementTracker;
	public float minimumMovement;
	public float moveSensitivity;
	private Vector2 positionTracker;
	private Vector2 pressPosition;
	private Vector2 moveDir;
	private Vector2 finalMove;
	public float smoothTime;
	private Vector3 cameraBottomLeft;
	private Vector3 cameraTopRight;

	//Borders of the map.
	public float bottomThreshold;
	public float topThreshold;
	public float leftThreshold;
	public float rightThreshold;

	public float moveNormalizer;

	public float totalMoveThreshHold;
	public GameObject exitMenu;

	//overall variables that control the rate of decel and variables that keep track on the residual velocity/"momentum" of the track.
	private Vector3 previousMove = Vector3.zero; //Used to control the decceleration
	private Vector3 moveResidue = Vector3.zero;
	private float moveVelocity;
	private bool enableGlide;
	private Vector3 moveDeceleration;


	/// <summary>
	/// Static, so the camera position outlives a scene load; Start puts it back unless it is still
	/// the origin.
	/// </summary>
	public static Vector3 camPos = new Vector3(0f,0f,0f);
	// Use this for initialization
	void Start () {
		update_camera_boundaries();

		// A zero vector counts as never saved, so a camera that really was at the origin is not
		// restored.
		if( camPos != Vector3.zero ) {

			Camera.main.transform.position = camPos;

		}

	}

	public void update_camera_boundaries() {

		cameraBottomLeft = Camera.main.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
		cameraTopRight = Camera.main.ViewportToWorldPoint(new Vector3(1f, 1f, 0.0f));

	}
	
	// Update is called once per frame
	void Update () {

		//update the camPos
		camPos = Camera.main.transform.position;

		//Update the Camera boundaries
		update_camera_boundaries();

		//Escape key opens the exit menu and disables map movement
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			exitMenu.SetActive(true);
			enabled = false;
		}
		

		// A new press cancels any glide still running from the last release.
		if(Input.GetMouseButtonDown(0))//Pressed the mouse, basic setup
		{

			moveResidue = Vector3.zero; //Before, the residue did not reset when the mouse was clicked again

			movementTracker = 0f;
			enableGlide = false;
			moveVelocity = 0f; //Helps control the residue
		}
		else if(Input.GetMouseButton(0))//Holding the mouse
		{
			pressPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			moveDir = pressPosition - positionTracker;
			// The camera only pans once the total drag distance reaches totalMoveThreshHold, so
			// small taps do not move the map.
			if(movementTracker >= totalMoveThreshHold)
			{

				enableGlide = true;


				if(moveDir.magnitude > minimumMovement)
				{

					movementTracker += moveDir.magnitude;

					moveResidue = new Vector3(0f, 0f,0f);
					// Scaled by the square root of sensitivity * deltaTime * normalizer; e.g. 4 *
					// 0.02 * 50 = 4 gives a factor of 2.
					finalMove = moveDir*Mathf.Sqrt(moveSensitivity * Time.deltaTime * moveNormalizer);
					// Negated so the map follows the pointer: dragging right moves the camera
					// left.
					Camera.main.transform.Translate (-finalMove);

					// Stored in units per second so the glide after release can be scaled by
					// deltaTime.
					previousMove = finalMove / Time.deltaTime; //Camera move delta delta Time = camera move per second
				}
				else
				{
					// A frame with too little motion cancels the glide, so releasing after holding
					// still does not fling the map.
					enableGlide = false;
					previousMove = Vector3.zero; //Reset the previous move to zero when the movement threshold has not been passed.
				}
				positionTracker = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			}
			movementTracker += moveDir.magnitude;
			positionTracker = pressPosition;
		}




		if(Input.GetMouseButtonUp(0) && enableGlide)
		{
			//The residual travel will represent how many units the camera will continue to travel.
			//in this case, make the residual equal to the previous frame

			moveResidue = previousMove;

			// Chosen so the residue reaches zero after smoothTime seconds; e.g. 10 units/s with
			// smoothTime 0.5 slows by 20 units/s².
			moveDeceleration = moveResidue / smoothTime; 
			moveVelocity = moveResidue.magnitude;

		}

		//This if statement represents the map continuing to travel
		//at the rate of the last recorded frame before a mouse release.
		//This update runs until the moveVelocity is zero.
		//we can't input directly into transform.translate because we need to modify the minus sign.
	if (moveVelocity > 0 && enableGlide)
		{
			Camera.main.transform.Translate (-moveResidue*Time.deltaTime);
			moveResidue -= moveDeceleration * Time.deltaTime;
			// The glide ends when moveVelocity hits zero, which after smoothTime seconds matches
			// the residue running out.
			moveVelocity -= moveDeceleration.magnitude * Time.deltaTime;
			if(moveVelocity < 0)
			{
				moveVelocity = 0;
			}
		}


		//Limiting the map borders so that there are no  exessive bright/dark spaces through edging the map.
	float posX = Mathf.Clamp(Camera.main.transform.position.x, leftThreshold, rightThreshold);
	float posY = Mathf.Clamp(Camera.main.transform.position.y, bottomThreshold, topThreshold);
	Camera.main.transform.position = new Vector3(posX, posY, Camera.main.transform.position.z);

	}
}
