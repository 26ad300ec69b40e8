/*
 * Holds an inspector-assigned array of banner sprites.
 */
using UnityEngine;

public class BannerContainer : MonoBehaviour {
    public Sprite[] bannerImgList;
}
