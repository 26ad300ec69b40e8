//The game's own analytics events, sent through AnalyticsScript.
public static class ArmorBlitzAnalytics
{
    //a battle ended: won (cleared) or lost
    public static void send_battle_clear_analytics(string battleName, bool battleCleared)
    {
        mixpanel.Value eventProperties = new mixpanel.Value();
        eventProperties["Battle"] = battleName;
        eventProperties["Result"] = battleCleared ? "Victory" : "Defeat";

        AnalyticsScript.CurrentInstance.EventTracking("Battle Clear", eventProperties);
    }

    //a battle was cleared for the first time (the tile's progress went up)
    public static void send_clear_progress_analytics(string battleName)
    {
        mixpanel.Value eventProperties = new mixpanel.Value();
        eventProperties["Battle"] = battleName;

        AnalyticsScript.CurrentInstance.EventTracking("Clear Progress", eventProperties);
    }

    //ex) ("CoreSpendEvent", "character_gatch_event", "x10 booster pack")
    public static void send_custom_event_analytics(string eventName, string propertyName, string propertyValue)
    {
        mixpanel.Value eventProperties = new mixpanel.Value();
        eventProperties[propertyName] = propertyValue;

        AnalyticsScript.CurrentInstance.EventTracking(eventName, eventProperties);
    }
}
