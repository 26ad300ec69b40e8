/*
 * Keeps banner references; destory_banner deletes the saved banner_container file under
 * persistentDataPath/files and destroys this GameObject.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class BannerDisplay : MonoBehaviour {
    public GameObject bannerObj;
    public Image bannerDisplay;
	void Start () {
	}

    public void destory_banner(){
        string savedBanner = Application.persistentDataPath + "/files/banner_container";
        File.Delete(savedBanner);
        Destroy(gameObject);
    }
}
