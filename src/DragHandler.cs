/*
 * Controls one combat card in the player's hand as a drag-and-drop deploy button, and
 * initialize_button must run first because Update uses the stored PlayerLogic and prefab. Each
 * frame Update enables or greys the card by affordability. During a drag it raycasts the pointer
 * onto the Ground layer to place a preview unit, and moving the pointer back over the card
 * cancels. end_drag_drop then either pays and starts a spawn effect or drop pod, or resets the
 * card through cancel_drag_drop. The effect or pod later calls confirm_unit_deployment or
 * confirm_unit_drop_pod, which spawns the unit and destroys the card.
 * playerLogic.playerDropProcessActive is the shared flag that blocks other drags meanwhile.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class DragHandler : MonoBehaviour {

	[HideInInspector]
	public GameObject unitPrefab;
	PlayerLogic playerLogic;
	PlayerSpawnPt spawnPt;
	Vector3 originalScale;
	[HideInInspector]
	public int cardCost;
	CombatTankCard cardDisplayInfo;
	UIUnitIconAnimation animationHandler;
	public Image cooldownImage;
	public ObjectScalePopper popAnimator;
	bool expanding;
	UnitDropPod dropPod;

	bool cardAvailable;
	bool successfulClick;
	bool dragProcessActive;
	bool dropValid;

	public GameObject unitSpawnPtTracker;
	public GameObject spawnParticle;

	public TargetScaleModifier scaleModifier;

	bool dropCancel;

	public void initialize_button(GameObject setUnitPrefab, PlayerLogic setPlayerLogic, PlayerSpawnPt spawnPos, int setCardCost)
	{
		unitPrefab = setUnitPrefab;
		playerLogic = setPlayerLogic;
		spawnPt = spawnPos;
		cardCost = setCardCost;

		cardDisplayInfo = gameObject.GetComponent<CombatTankCard> ();
		animationHandler = GetComponent<UIUnitIconAnimation> ();
		// Fixed scale that cancel_drag_drop restores, instead of whatever scale the card had
		// before.
		originalScale = new Vector3 (1.4f, 1.4f, 1);
	}

	public void update_CD_bar()
	{
		// The fill shows the missing share: 3 resources for a cost of 5 give 0.6 and a fill of
		// 0.4; ratios of 1 or more clamp to an empty bar.
		float resourceRatio = playerLogic.ResourceAcc / (float)cardCost;

		if (resourceRatio >= 1) {
			resourceRatio = 1;
		}else if (resourceRatio < 1) {
			cooldownImage.gameObject.SetActive (true);
		}
		cooldownImage.fillAmount = 1f - resourceRatio;

	}

	public bool initialize_drag_drop()
	{
		// Both branches set the shared drop flag and return true; only this one arms the drag
		// (successfulClick, dragProcessActive) and enlarges the card to 1.7.
		if (cardAvailable && !UserData.gamePaused && !playerLogic.playerDropProcessActive) {
			dropPod = unitPrefab.GetComponent<UnitDropPod> ();
			if (dropPod != null) {
				dropPod.display_drop_zone ();
			}

			animationHandler.enabled = false;
			playerLogic.playerDropProcessActive = true;
			unitPrefab.transform.rotation = spawnPt.transform.rotation;
			transform.localScale = new Vector3 (1.7f, 1.7f, 1);
			successfulClick = true;
			dragProcessActive = true;
			return true;
		} else {
			playerLogic.playerDropProcessActive = true;
			return true;
		}
	}

	public void drop_unit(Vector3 position)
	{
		spawnPt.spawn_unit (unitPrefab, position);
		playerLogic.remove_hand (gameObject);
		Destroy (gameObject);
	}

	public void prepare_drop()
	{
		// Records the drop's x position for SimpleAILogic, and releasing the shared flag lets
		// other cards be dragged while the spawn effect plays.
		SimpleAILogic.playerXDropPos.Add (unitPrefab.transform.position.x);
		playerLogic.remove_hand (gameObject);
		animationHandler.enabled = true;
		playerLogic.playerDropProcessActive = false;
		dragProcessActive = false;
		successfulClick = false;
	}

	public void confirm_unit_deployment()
	{
		prepare_drop ();
		spawnPt.spawn_unit (unitPrefab, unitPrefab.transform.position);
		Destroy (gameObject);
	}

	public void confirm_unit_drop_pod()
	{
		prepare_drop ();
		spawnPt.spawn_unit (unitPrefab, unitPrefab.transform.position, true);
		Destroy (gameObject);
	}

	/// <summary>
	/// Deploys only when this card's click started the drag, it is affordable, the pointer is off
	/// the card, a valid hover was seen and no deploy is confirmed yet; every other case resets the
	/// card.
	/// </summary>
	public void end_drag_drop()
	{
		if (successfulClick && cardAvailable && !dropCancel) {
			if (dropValid && !dropConfirm) {
				//prop in order to avoid repeated execution of script (click on another button before the previous one disappears)
				this.enabled = false;

				playerLogic.disable_drop_pos ();
				// The cost is paid here, at confirmation, not when the unit actually spawns.
				playerLogic.modify_resource (cardCost);

				scaleModifier.initialScale = transform.localScale;
				scaleModifier.targetScale = Vector3.zero;
				scaleModifier.start_scale_animation ();

				Vector3 actualDropPt = new Vector3();
				if (dropPod != null) {
					
					actualDropPt = unitPrefab.transform.position;

					// Drop-pod units get the spawn callback from the pod, which lands at the
					// preview position; other units go through the spawn particle, at the point
					// returned by get_actual_spawn_pt.
					dropPod.spawnActionFunc = confirm_unit_drop_pod;
					dropPod.turn_off_drop_zone ();
					StartCoroutine (dropPod.InitializePod (actualDropPt));
				} else {

					actualDropPt = spawnPt.get_actual_spawn_pt (unitPrefab.transform.position);
					spawnParticle.GetComponent<CardSpawnParticleBehavior> ().spawnActionFunc = confirm_unit_deployment;
					spawnParticle.gameObject.SetActive (true);
				}

				// Maps the world drop point to the main camera's viewport, then into the UI
				// camera's world space, so the tracker sits over the drop spot on the UI.
				Vector3 spawnPtPos = Camera.main.WorldToViewportPoint(actualDropPt);
				unitSpawnPtTracker.transform.position = CombatInitializer.uiCamAcc.ViewportToWorldPoint (spawnPtPos);

				transform.GetComponent<ParticleEffectInstantiator>().instantiate_particle_effect().transform.SetParent(transform.parent);
				// Detached and re-parented so the particle and tracker outlive the card, which the
				// callbacks destroy.
				spawnParticle.transform.SetParent(null);
				unitSpawnPtTracker.transform.SetParent (transform.parent);
				unitPrefab.SetActive (false);
				// Latches the card, so Update stops its checks and a later release cannot deploy
				// it twice.
				dropConfirm = true;

			} else {
				//if conditions for card drop are not met
				cancel_drag_drop ();//reset the card 
				animationHandler.enabled = true;
				playerLogic.playerDropProcessActive = false;
				dragProcessActive = false;
				playerLogic.disable_drop_pos ();
				successfulClick = false;
			}
		} else {
			cancel_drag_drop ();
			animationHandler.enabled = true;
			playerLogic.playerDropProcessActive = false;
			dragProcessActive = false;
			playerLogic.disable_drop_pos ();
			successfulClick = false;
		}
	}

	bool dropConfirm;

	public TextMeshProUGUI costOverflowDisplay;

	public void cancel_drag_drop()
	{
		transform.localScale = originalScale;
		dragProcessActive = false;
		successfulClick = false;
		dropValid = false;
		unitPrefab.SetActive (false);
		if (dropPod != null) {

			dropPod.turn_off_drop_zone ();
		}
		playerLogic.disable_drop_pos ();
	}

	private void check_valid_hover(RaycastHit hitInfo)
	{
		dropValid = true;
		unitPrefab.SetActive (true);
		playerLogic.enable_drop_pos ();
		unitPrefab.transform.SetParent (playerLogic.gameObject.transform.parent.parent);
		unitPrefab.transform.position = hitInfo.point;
		playerLogic.update_drop_pos (hitInfo.point);
	}

	private void Update()
	{
		if (!dropConfirm) {

			// Affordability is rechecked every frame; expanding lets the pop animation play once
			// each time the card becomes available.
			if (playerLogic.unit_placeable (cardCost, unitPrefab.GetComponent<CharacterBaseBehavior>().unitData.myData.rarity)) {
				costOverflowDisplay.gameObject.SetActive (false);
				cardAvailable = true;
				if (!expanding) {
					popAnimator.start_pop (gameObject, gameObject.transform.localScale, 1.1f, 0.5f);
					expanding = true;
				}
				cooldownImage.gameObject.SetActive (false);

				cardDisplayInfo.enable_card ();
			} else {
				cardAvailable = false;
				expanding = false;
				cardDisplayInfo.disable_card ();
				if (playerLogic.resourceRequired > 0) {
					update_CD_bar ();
				}
			}

			if (dragProcessActive && successfulClick) {
				Ray playerRay = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit mouseHit;
				//use of layer in order to ignore its own ray that it projects
				
				int ignoreSelfLayerMask = 1 << LayerMask.NameToLayer ("Ground");
				//raycast that returns certain layer it hits
				//need an additional layerMask - for drop pod
				if (Physics.Raycast (playerRay, out mouseHit, 1000f, ignoreSelfLayerMask) && mouseHit.collider.name != unitPrefab.name) {

					RaycastHit dropPodMouseHit;

					// Drop-pod units also need the pointer over a DropZone; other units only need
					// the ground hit.
					if (dropPod != null && Physics.Raycast (playerRay, out dropPodMouseHit, 1000f, 1 << LayerMask.NameToLayer ("DropZone"))) {
						check_valid_hover (mouseHit);
					} else if (dropPod == null) {
						check_valid_hover (mouseHit);
					}
				}
			}

			// Compares only the pointer's vertical position with the card collider, using the
			// card's own x and z, so pulling the pointer back down to the card's row cancels the
			// drop and hides the preview.
			Vector3 mouseWorldPos = CombatInitializer.uiCamAcc.ScreenToWorldPoint (Input.mousePosition);
			Bounds dragCollider = GetComponent<BoxCollider2D> ().bounds;
			if (dragCollider.Contains (new Vector3 (transform.position.x, mouseWorldPos.y, transform.position.z))) {
				dropCancel = true;
				unitPrefab.SetActive (false);
			} else {
				dropCancel = false;
			}
		}
	}
}
