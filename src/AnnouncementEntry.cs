/*
 * Shows one announcement's image and hands its link to the attached URLRedirector.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnnouncementEntry : MonoBehaviour
{
    public RawImage imageRef;
    public URLRedirector url;

    public void Init(Texture imageIn, string urlIn)
    {
        imageRef.texture = imageIn;
        url.urlLink = urlIn;
    }
}
