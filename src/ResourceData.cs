using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using UnityEngine.Advertisements;

/// <summary>
/// Shows one tile's resource filling over an eight-hour window, collects it on demand, and tracks
/// the latest fill time for the push notification.
/// </summary>
public class ResourceData : MonoBehaviour {

	private ResourceType myResourceType;
	private CustomTimer timeTracker;
	int resourceCount;
	private int dataIndex;  //Used to reference the index of UserData for the specific TileResource data
	private bool resourceMaxed;

	/// <summary>
	/// Shared by every tile: the latest end time among tiles still filling, used as the
	/// notification time.
	/// </summary>
	public static DateTime maxTimeStamp; //The time at which 1 of the resources will be full.
	/// <summary>
	/// Starts true; any tile found still filling at initialization clears it.
	/// </summary>
	public static bool allResourceFull = true;  
	//Used to determine whether the timer should update at all, since we need to push out a notifcation we can help save some computation power by
	//deactivating this as soon as it finds that it isn't neccessary anymore
	private bool initialized;
	public CustomBarModifier barProgress;
	public TimeSpanDisplay timeSpanDisplay;
	public Image resourceIcon;

	public Sprite oilResIcon;
	public Sprite metalResIcon;
	public Sprite curResIcon;

	public GameObject oilResParticle;
	public GameObject metalResParticle;
	public GameObject curResParticle;

	public TextMeshProUGUI resourceCountText;

	public enum ResourceType {

		OIL, METAL, CURRENCY, NONE

	}

	/// <summary>
	/// Fraction of the eight-hour window since timeRef; e.g. 2 hours gives 0.25. It is not clamped
	/// to 0..1.
	/// </summary>
	private float update_resource_count(DateTime timeRef) {

		//fill duration
		TimeSpan fillDuration = new TimeSpan(8, 0, 0);


		TimeSpan timeElapsed = CustomTimeManager.CurInstance.GetUTCTime() - timeRef;

		return ((1f) * (float) timeElapsed.TotalSeconds)/((float) fillDuration.TotalSeconds); //captures resource per second collected and multiplies it by the time spent


	}

	public void update_resource() {

		if(!timeTracker.check_time_ended() ) //If time has not ended
		{
			
			timeSpanDisplay.timer_display_switch(true);
			// The sprite comes from the TileController two parents up, so this object must sit at
			// that depth under the tile.
			gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = this.transform.parent.parent.gameObject.GetComponent<TileController>().regResourceDisplay;
			timeSpanDisplay.update_time(timeTracker.SystemTimeEnd - CustomTimeManager.CurInstance.GetUTCTime());
			float resourceRatio = update_resource_count(timeTracker.SystemTimeStart);

			if (myResourceType == ResourceType.OIL) {

				// The cast truncates, so the bar moves in whole units; e.g. ratio 0.376 of 100
				// gives 37.
				resourceCount = (int) (resourceRatio * GameData.MAX_OIL_WELL_STORAGE);
				barProgress.update_bar((float) resourceCount / (float) GameData.MAX_OIL_WELL_STORAGE);

			} else if (myResourceType == ResourceType.METAL) {

				resourceCount = (int) (resourceRatio * GameData.MAX_METAL_WELL_STORAGE);
				barProgress.update_bar((float) resourceCount / (float) GameData.MAX_METAL_WELL_STORAGE);

			} else if (myResourceType == ResourceType.CURRENCY) {

				resourceCount = (int)(resourceRatio * GameData.MAX_CURRENCY_WELL_STORAGE);
				barProgress.update_bar((float) resourceCount / (float) GameData.MAX_CURRENCY_WELL_STORAGE);
				
			}
		}
		else //Update resources to maximum.
		{
			timeSpanDisplay.timer_display_switch(false);
			gameObject.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = this.transform.parent.parent.gameObject.GetComponent<TileController>().fullResourceDisplay;
			if (myResourceType == ResourceType.OIL) {

				resourceCount = GameData.MAX_OIL_WELL_STORAGE;
				barProgress.update_bar(1f);

			} else if (myResourceType == ResourceType.METAL) {

				resourceCount = GameData.MAX_METAL_WELL_STORAGE;
				barProgress.update_bar(1f);

			} else if (myResourceType == ResourceType.CURRENCY) {

				resourceCount = GameData.MAX_CURRENCY_WELL_STORAGE;
				barProgress.update_bar(1f);

			}

			// Once set, Update stops polling until a collection clears it.
			resourceMaxed = true;
		}

	}

	public void initialize_fill_progress(UserData.TileResourceGain myTracker, int resourceDataIndex, ResourceType resType) {

		myResourceType = resType;

		//Choose icon based on type
		if (resType == ResourceType.OIL) {

			resourceIcon.sprite = oilResIcon;

		} else if (resType == ResourceType.METAL) {
			
			resourceIcon.sprite = metalResIcon;
			
		} else if (resType == ResourceType.CURRENCY) {
			
			resourceIcon.sprite = curResIcon;
			
		}
	

		dataIndex = resourceDataIndex;

		// Rebuilt from the saved start and end, so progress carries over between sessions.
		timeTracker = new CustomTimer(myTracker.startTime, myTracker.endTime);
		update_resource();

		//If resource not maxed, check if this resource is the latest to update.
		//This is needed to make sure that the push notification counter only updates
		//after ALL of the resources are maxed out
		if (!resourceMaxed && maxTimeStamp < timeTracker.SystemTimeEnd) {


			maxTimeStamp = timeTracker.SystemTimeEnd;
			allResourceFull = false;

		}

	}

	public void  increase_max_resource() {

		if (myResourceType == ResourceType.OIL) {

			UserData.oil.maxResourceCount += GameData.MAX_OIL_INCREASE;
			Debug.Log("Increasing max oil to " + UserData.oil.maxResourceCount);

		} else if (myResourceType == ResourceType.METAL) {

			UserData.metal.maxResourceCount += GameData.MAX_METAL_INCREASE;

		} else if (myResourceType == ResourceType.CURRENCY) {

			
			
		}

	}

	//Called by button to retrieve resources from OV Screen
	public void retrieve_resources() {

		// An empty tank does nothing, so the timer is not restarted.
		if (resourceCount > 0) {
			if (Application.platform == RuntimePlatform.Android) {
				GPGAchievementManager.CurInstance.IncrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER", 1);
			}

			UserData.TileResourceGain myTileGains = UserData.tileResources[dataIndex];

			// A fresh eight-hour window; each type branch below replaces it with one shifted back
			// by the overflow.
			timeTracker = new CustomTimer(CustomTimeManager.CurInstance.GetUTCTime(), CustomTimeManager.CurInstance.GetUTCTime() + new TimeSpan(8, 0, 0)); //Default.


			myTileGains.startTime = timeTracker.TimeStart;
			myTileGains.endTime = timeTracker.TimeEnd;

			int overflow = 0;

			if (myResourceType == ResourceType.OIL) {



				// The returned overflow is what did not fit and stays in the tank.
				overflow = UserData.add_resource(UserData.ResourceType.Oil, resourceCount, false); //Overflow amount

				int collected = resourceCount - overflow;

				//Custom Timer, for specific rewards
				float overFlowRatio = (float) overflow / (float) GameData.MAX_OIL_WELL_STORAGE;
				// Overflow turned into fill time; e.g. 25 left of 100 storage is 0.25 * 28800 =
				// 7200 s, so the tank restarts two hours in.
				float overFlowTime = overFlowRatio * 8f * 60f * 60f;


				//Calculate, if the player left some resources in the tank, retrieve the time spent.

				timeTracker = new CustomTimer(CustomTimeManager.CurInstance.GetUTCTime() - new TimeSpan(0, 0, (int) overFlowTime), CustomTimeManager.CurInstance.GetUTCTime() + new TimeSpan(8, 0, 0) - new TimeSpan(0, 0, (int) overFlowTime));

				myTileGains.startTime = timeTracker.TimeStart;
				myTileGains.endTime = timeTracker.TimeEnd;

				Debug.Log("Resource ratio: " + overFlowRatio);

				if (collected > 0) {

					spawn_res_particles(collected, oilResParticle);

				}


			} else if (myResourceType == ResourceType.METAL) {

				overflow = UserData.add_resource(UserData.ResourceType.Metal, resourceCount, false);
				int collected = resourceCount - overflow;


				//Custom Timer, for specific rewards
				float overFlowRatio = (float) overflow / (float) GameData.MAX_METAL_WELL_STORAGE;
				float overFlowTime = overFlowRatio * 8f * 60f * 60f;


				//Calculate, if the player left some resources in the tank, retrieve the time spent.

				timeTracker = new CustomTimer(CustomTimeManager.CurInstance.GetUTCTime() - new TimeSpan(0, 0, (int) overFlowTime), CustomTimeManager.CurInstance.GetUTCTime() + new TimeSpan(8, 0, 0) - new TimeSpan(0, 0, (int) overFlowTime));

				myTileGains.startTime = timeTracker.TimeStart;
				myTileGains.endTime = timeTracker.TimeEnd;

				Debug.Log("Resource ratio: " + overFlowRatio);


				if (collected > 0) {

					spawn_res_particles(collected, metalResParticle);

				}
					



			} else if (myResourceType == ResourceType.CURRENCY) {

				overflow = UserData.add_resource(UserData.ResourceType.Currency, resourceCount, false);
				int collected = resourceCount - overflow;

				//Custom Timer, for specific rewards
				float overFlowRatio = (float) overflow / (float) GameData.MAX_CURRENCY_WELL_STORAGE;
				float overFlowTime = overFlowRatio * 8f * 60f * 60f;


				//Calculate, if the player left some resources in the tank, retrieve the time spent.

				timeTracker = new CustomTimer(CustomTimeManager.CurInstance.GetUTCTime() - new TimeSpan(0, 0, (int) overFlowTime), CustomTimeManager.CurInstance.GetUTCTime() + new TimeSpan(8, 0, 0) - new TimeSpan(0, 0, (int) overFlowTime));

				myTileGains.startTime = timeTracker.TimeStart;
				myTileGains.endTime = timeTracker.TimeEnd;

				Debug.Log("Resource ratio: " + overFlowRatio);

				if (collected > 0) {
					
					spawn_res_particles(collected, curResParticle);

				}

			}

			// Written back so the new start and end times are kept in UserData.
			UserData.tileResources[dataIndex] = myTileGains;
			resourceMaxed = false;
			// Cleared so a second press before the next Update collects nothing.
			resourceCount = 0;

			//This will often be the highest time recorded. 
			if (timeTracker.SystemTimeEnd > maxTimeStamp) { 

				maxTimeStamp = timeTracker.SystemTimeEnd;
				Debug.Log("Push sent out!");

				PushNotificationSystem.CurInstance.SendNotification("RESOURCE", "General, your resources are full!", maxTimeStamp);

			}

			// Saved after every collection so the new timer and totals persist.
			AmazonCognitoServices.SavePlayerData(true);

		}

	}

	void spawn_res_particles(int amount, GameObject particle) {

		GameObject resParticle = Instantiate(particle, this.transform.position, Quaternion.identity);
		resParticle.transform.SetParent(this.transform);
		resParticle.transform.localPosition = new Vector3(0, 0, 0);

		StartCoroutine(MoveResourceNumber(amount));

	}

	IEnumerator MoveResourceNumber(int amount) {

		float t = 0;

		Vector3 originalPos = resourceCountText.gameObject.transform.position;
		resourceCountText.text = amount.ToString();

		resourceCountText.gameObject.SetActive(true);
		resourceCountText.color = new Color(resourceCountText.color.r, resourceCountText.color.g, resourceCountText.color.b, 1f);

		while (t < 2f) {

			// The counter grows by half the scaled frame time, so at timeScale 1 t reaches 2 after
			// four seconds. At timeScale 0 it never advances.
			t += Time.deltaTime * (Time.timeScale / (2.0f));

			Vector3 currentPos = resourceCountText.gameObject.transform.position;
			// Each frame lerps from the current position, so the text creeps up by a fraction of
			// 0.005.
			resourceCountText.gameObject.transform.position = Vector3.Lerp(currentPos, new Vector3(currentPos.x, currentPos.y + 0.005f, currentPos.z) , t);

			// Past t = 1 the text fades at 5 alpha per second, about 0.2 s. t stays fixed while
			// this inner loop runs.
			while (t > 1f && resourceCountText.color.a > 0f) {

				Color temp = resourceCountText.color;
				temp.a -= 5f * Time.deltaTime;
				resourceCountText.color = temp;
				yield return new WaitForEndOfFrame();

			}
			yield return new WaitForEndOfFrame();

		}

		resourceCountText.gameObject.SetActive(false);
		// Restored so the next collection starts the text from the same spot.
		resourceCountText.gameObject.transform.position = originalPos;

		yield return null;

	}

	void Update() {

		if (!initialized) {

			TileController myTileController = this.transform.parent.parent.gameObject.GetComponent<TileController>();
			initialized = true;

		}

		// Polls every frame only while the tank is filling.
		if (!resourceMaxed) {
			update_resource();
		}

	}
}
