/*
 * Wraps a JSON object as a server request. requestID chooses the network channel in
 * MainNetworkManager and is also the key its reply is stored under. SetData overwrites an existing
 * key and returns the same object so calls can be chained, and ToString gives the body that is
 * sent.
 */
using UnityEngine;

public class ServerRequestData {

    private SimpleJSON.JSONNode jsonData;

    public ServerRequestData()
    {
        jsonData = new SimpleJSON.JSONClass();
    }

    public ServerRequestData(string requestID, string method)
    {
        jsonData = new SimpleJSON.JSONClass();
        jsonData["requestID"] = requestID;
        jsonData["method"] = method;        
    }

    public SimpleJSON.JSONNode GetJSONData()
    {
        return jsonData;
    }

    public string GetRequestID()
    {
        // Also used as the dictionary key under which the reply is stored.
        return jsonData["requestID"].Value;
    }

    public string GetMethod()
    {
        return jsonData["method"].Value;
    }

    public ServerRequestData SetData(string key, string data)
    {
        jsonData[key] = data;

        return this;
    }

    public ServerRequestData SetData(string key, SimpleJSON.JSONNode data)
    {
        jsonData[key] = data;

        return this;
    }

    public override string ToString() {
        // The serialized text that the handler thread sends to the server.
        return jsonData.ToString();
    }
}
