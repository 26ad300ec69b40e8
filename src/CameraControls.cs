/*
 * Moves a camera-holding transform from arrow keys, one-finger drags and two-finger pinches, then
 * keeps it inside the map bounds. run_camera_controls is the entry point for each call. It applies
 * keyboard movement, then touch panning, pinch zoom or the glide left over from a released drag,
 * and then calls update_limits followed by adjust_camera_pos. Those two measure the visible ground
 * area and push the transform back by any overshoot past the two limit markers. moveDirStore,
 * residueMoveSpeed and decelerationRate carry the drag velocity between frames, so a flick keeps
 * moving after release.
 */
using UnityEngine;

public class CameraControls : MonoBehaviour 
{
	Vector3 camOffset= new Vector3(0, 0, 0);
	float previousDist;
	public Transform cameraAcc;
	public float cameraMoveSpeed;
	public float cameraZoomSpeed;


	/// <summary>
	/// Up and Down move along -X and +X, Right and Left along +Z and -Z; normalizing keeps
	/// diagonals at the same 5 × cameraMoveSpeed units per second.
	/// </summary>
	private void camera_pc_input(){
		Vector3 moveDir = Vector3.zero;
		if (Input.GetKey(KeyCode.UpArrow)) 
			moveDir += Vector3.left; 
		if (Input.GetKey(KeyCode.DownArrow)) 
			moveDir += Vector3.right; 
		if (Input.GetKey(KeyCode.RightArrow)) 
			moveDir += Vector3.forward; 
		if (Input.GetKey(KeyCode.LeftArrow)) 
			moveDir += Vector3.back; 

		cameraAcc.transform.Translate ((moveDir.normalized) * 5 * cameraMoveSpeed * Time.deltaTime, Space.World);
	}

	Vector3 bottomLeftLimit;
	Vector3 topRightLimit;
	float sensitivityCheck { get { return Screen.width/10f; } }

	public Transform upperRightMapLimit;
	public Transform lowerLeftMapLimit;
	bool offSetCalculated;
	float decelerationRate;
	Vector3 moveDirStore;
	float residueMoveSpeed;

	/// <summary>
	/// Casts rays through the bottom-left and top-right screen corners onto the COMBAT_UI2 layer,
	/// up to 1000 units, to get the world-space corners of what the camera shows.
	/// </summary>
	public void update_limits ()
	{
		RaycastHit raycastHitInfo;
		Ray camRay;

		camRay = Camera.main.ScreenPointToRay (new Vector3 (0, 0, 0));
		Physics.Raycast (camRay, out raycastHitInfo, 1000f, 1 << LayerMask.NameToLayer ("COMBAT_UI2"));
		bottomLeftLimit = raycastHitInfo.point;
		bottomLeftLimit -= camOffset;


		camRay = Camera.main.ScreenPointToRay (new Vector3 (Camera.main.pixelWidth, Camera.main.pixelHeight, 0));
		Physics.Raycast (camRay, out raycastHitInfo, 1000f, 1 << LayerMask.NameToLayer ("COMBAT_UI2"));
		topRightLimit = raycastHitInfo.point;
		topRightLimit += camOffset;
	}

	/// <summary>
	/// Each axis corrects at most one side per call: e.g. bottomLeftLimit.x 12 against a
	/// lowerLeftMapLimit.x of 10 moves the transform 2 units toward -X, and the top-right check for
	/// that axis is skipped.
	/// </summary>
	public void adjust_camera_pos()
	{
		Vector3 moveDir = Vector3.zero;

		// Runs once per component, shifting the limit markers by camOffset.
		if (!offSetCalculated) {
			camOffset = new Vector3 (0, 0, 0);
			lowerLeftMapLimit.position += camOffset;
			upperRightMapLimit.position -= camOffset;
			offSetCalculated = true;
		}

		if (bottomLeftLimit.x > lowerLeftMapLimit.position.x) {
			moveDir += Vector3.left * (bottomLeftLimit.x - lowerLeftMapLimit.position.x);
		} else if (topRightLimit.x < upperRightMapLimit.position.x) {
			moveDir += Vector3.right * (upperRightMapLimit.position.x - topRightLimit.x);
		}

		if (bottomLeftLimit.z < lowerLeftMapLimit.position.z) {
			moveDir += Vector3.forward * (lowerLeftMapLimit.transform.position.z - bottomLeftLimit.z);
		} else if (topRightLimit.z > upperRightMapLimit.position.z) {
			moveDir += Vector3.back * (topRightLimit.z - upperRightMapLimit.position.z);
		}

		cameraAcc.transform.Translate (moveDir, Space.World);
	}

	public void run_camera_controls()
	{
		if (cameraAcc == null)
		{
			cameraAcc = Camera.main.gameObject.transform;
		}
		camera_pc_input ();
		// Skipped when deltaTime is 0 (e.g. time scale 0), since the pan below divides by it.
		if (cameraAcc.gameObject.activeInHierarchy && Time.deltaTime != 0) {
			if (Input.touchCount == 1) {
				moveDirStore = Vector3.zero;
				Vector3 moveDir = new Vector3 (Input.GetTouch (0).deltaPosition.y, 0, -Input.GetTouch (0).deltaPosition.x);
				// Dividing by deltaTime here and multiplying by it on the next line cancel out, so
				// the step is cameraMoveSpeed × finger delta / (Screen.width / 10). On a
				// 1080-pixel-wide screen a 54-pixel swipe moves 0.5 × cameraMoveSpeed units, while
				// moveDirStore keeps the per-second velocity for the glide.
				moveDirStore = cameraMoveSpeed * moveDir / (sensitivityCheck * Time.deltaTime);
				cameraAcc.transform.Translate (moveDirStore * Time.deltaTime, Space.World);
				residueMoveSpeed = moveDirStore.magnitude;
				if (Input.touches [0].phase == TouchPhase.Ended) {
					// A deceleration of twice the release speed brings the glide to zero after
					// half a second.
					decelerationRate = residueMoveSpeed * 2f;
				}
			} else if (Input.touchCount == 2) {
				float newDist = (Input.GetTouch (0).position - Input.GetTouch (1).position).magnitude;
				if (newDist > previousDist) {
					// Zoom moves along the transform's own forward axis: spreading fingers moves
					// in only while height is above 28, pinching moves out only while height is
					// below 50.
					if (cameraAcc.transform.position.y > 28) {
						cameraAcc.transform.Translate (Vector3.forward * cameraZoomSpeed * Time.deltaTime);
					}
				} else if (newDist < previousDist) {
					if (cameraAcc.transform.position.y < 50) {
						cameraAcc.transform.Translate (-Vector3.forward * cameraZoomSpeed * Time.deltaTime);
					}
				}
				previousDist = newDist;

			} else {
				// With zero or three or more touches, the stored direction keeps sliding the view
				// while decelerationRate wears residueMoveSpeed down.
				if (residueMoveSpeed > 0) {
					residueMoveSpeed -= decelerationRate * Time.deltaTime;
					cameraAcc.transform.Translate (moveDirStore.normalized * residueMoveSpeed * Time.deltaTime, Space.World);
				}
			}
			update_limits ();
			adjust_camera_pos();
		}
	}
}
