using UnityEngine;
using System;
using TMPro;

//Shows a time span (time left, time deployed) as hours:minutes:seconds on its text.
public class TimeSpanDisplay : MonoBehaviour {

	public void update_time(TimeSpan timeSpan){
		if(timeSpan < TimeSpan.Zero){
			timeSpan = TimeSpan.Zero;
		}
		GetComponent<TextMeshProUGUI>().text = string.Format("{0:00}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
	}

	public void timer_display_switch(bool val){
		gameObject.SetActive(val);
	}
}
