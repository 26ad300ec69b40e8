using UnityEngine;

//Wraps the analytics services (mixpanel events and properties, screen and exception logs).
//Always there: screens and error paths call CurrentInstance without checking it.
public class AnalyticsScript
{
    static readonly AnalyticsScript currentInstance = new AnalyticsScript();

    public static AnalyticsScript CurrentInstance { get { return currentInstance; } }

    public void EventTracking(string eventName, mixpanel.Value eventProperties)
    {
        mixpanel.Mixpanel.Track(eventName, eventProperties);
    }

    public void SetPlayerIntProperty(string propertyName, int value)
    {
        Debug.Log("Analytics player property: " + propertyName + " = " + value);
    }

    public void GASendExceptionData(string exceptionMessage, mixpanel.Value exceptionData)
    {
        Debug.Log("Analytics exception: " + exceptionMessage + " " + exceptionData);
    }

    public void GALogCurrentScreen(string screenName)
    {
        Debug.Log("Analytics screen: " + screenName);
    }
}
