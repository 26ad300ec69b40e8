using UnityEngine;

//Queues a banner (icon, title, description) for display; the banners are shown one at a time by AchievementPopup.
public class UIAnimatorQueue {

	public class UIAnimationObject {
		public Sprite icon;
		public string title;
		public string desc;

		public UIAnimationObject(Sprite iconIn, string titleIn, string descIn){
			icon = iconIn;
			title = titleIn;
			desc = descIn;
		}
	}

	public static void AddToQueue(UIAnimationObject animationObject){
		AchievementPopup.Popup pop = new AchievementPopup.Popup();
		pop.icon = animationObject.icon;
		pop.title = animationObject.title;
		pop.desc = animationObject.desc;
		AchievementPopup.popupQueue.Enqueue(pop);
	}
}
