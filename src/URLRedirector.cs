using UnityEngine;

//The link of an announcement entry (AnnouncementEntry.Init sets it from the announcement's "url").
public class URLRedirector : MonoBehaviour
{
    /// <summary>
    /// Only holds the link; nothing here reads or opens it.
    /// </summary>
    public string urlLink;
}
