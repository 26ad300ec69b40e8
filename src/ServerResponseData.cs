/*
 * Parses a server reply into JSON and exposes its requestID, method and success fields. The
 * parameterless constructor gives a reply whose success flag reads false.
 */
using UnityEngine;

public class ServerResponseData {

    private SimpleJSON.JSONNode retJSON;

    public ServerResponseData()
    {
        retJSON = new SimpleJSON.JSONClass();
        // Stores the string "False"; AsBool parses it as false, so GetResponseResult reports
        // failure.
        retJSON["success"] = false.ToString();
    }

    public ServerResponseData(string response)
    {
        retJSON = SimpleJSON.JSON.Parse(response);
    }

    public SimpleJSON.JSONNode GetJSONData()
    {
        return retJSON;
    }

    public string GetRequestID() {
        return retJSON["requestID"].Value;
    }

    public string MethodID()
    {
        return retJSON["method"].Value;
    }

    public override string ToString() {
        return retJSON.ToString();
    }

    public bool GetResponseResult()
    {
        // Returns the parsed success field.
        return retJSON["success"].AsBool;
    }
}
