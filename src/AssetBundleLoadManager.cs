/*
 * Loads Unity AssetBundles and caches them by lowercased name in assetBundleDictionary. In the
 * editor they come from "PC AssetBundles" under the data path; elsewhere they come from
 * persistentDataPath/files. Sync methods and coroutines fetch assets from the cached bundles. The
 * unload methods drop a bundle either with Unload(false), which keeps assets already loaded from
 * it, or with Unload(true), which destroys them. A separate static slot holds one combat bundle at
 * a time, while the batch and sprite-async loaders open a bundle, read from it and unload it
 * straight away. Start publishes this instance as bundleManager and replaces the dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using mixpanel;

public class AssetBundleLoadManager : MonoBehaviour{
	public delegate void ObjReturnAction(UnityEngine.Object inputObj);
	public delegate void SpriteRetunAction(Sprite inputSprite);
	public static AssetBundleLoadManager bundleManager;
	/// <summary>
	/// Every method looks up and stores keys as bundleName.ToLower(), so callers may pass any
	/// casing.
	/// </summary>
	Dictionary<string, AssetBundle> assetBundleDictionary = new Dictionary<string, AssetBundle>();
	SimpleJSON.JSONNode serverFileStatus;
	static AssetBundle curSpriteLoadedBundle=null;
	static string curSpriteBundleName=string.Empty;
	static bool deckDataLoaded=false;
	public static AssetBundle combatBundleObj;
	public static string combatObjName=string.Empty;
    /// <summary>
    /// Result slot for load_resource_obj_async; it is reset to null when a call starts and set when
    /// the load finishes, so overlapping calls overwrite each other's result.
    /// </summary>
    public static UnityEngine.Object asyncLoadResult;
	/// <summary>
	/// Set to true while load_asset_bundle_async runs and back to false when it ends.
	/// </summary>
	static bool loadingBundle=false;
	void log_current_listed_files(){
    }
    public void load_asset_bundle(string bundleName){
		// In the editor a bundle is loaded only when it is not already cached and the file exists;
		// the file is opened with the name as given but cached under the lowercased key.
		if(Application.platform==RuntimePlatform.OSXEditor || Application.platform==RuntimePlatform.WindowsEditor){
			if(!assetBundleDictionary.ContainsKey(bundleName.ToLower()) && File.Exists(Application.dataPath+"/PC AssetBundles/"+bundleName)){
				AssetBundle newBundle=AssetBundle.LoadFromFile(Application.dataPath+"/PC AssetBundles/"+bundleName);
				assetBundleDictionary[bundleName.ToLower()]=newBundle;
			}
        }
		else {
            AssetBundle newBundle = AssetBundle.LoadFromFile(Application.persistentDataPath+"/files/"+bundleName.ToLower());
            if (newBundle != null) // assetBundleDictionary may override existing entries
			    assetBundleDictionary[bundleName.ToLower()] = newBundle;
		}
    }
	/// <summary>
	/// Uses the cached bundle if there is one, otherwise loads it from persistentDataPath/files and
	/// caches the result even when it is null, so a later call finds the key and returns null
	/// without loading again.
	/// </summary>
	public UnityEngine.Object load_resource_obj(string bundleName, string pcPath, string objName){
		AssetBundle bundle=new AssetBundle();
        if (assetBundleDictionary.ContainsKey(bundleName.ToLower()))
        {
            bundle = assetBundleDictionary[bundleName.ToLower()];
        }
        else
        {
            bundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/files/" + bundleName.ToLower());
            assetBundleDictionary[bundleName.ToLower()] = bundle;
        }
        if (bundle != null)
        {
            return bundle.LoadAsset(objName, typeof(GameObject));
        }
        return null;
	}
	/// <summary>
	/// Unload(false) frees the bundle but keeps objects already loaded from it, and removing the
	/// key lets a later load open it again.
	/// </summary>
	public void unload_resource_obj(string bundleName){
		if(assetBundleDictionary.ContainsKey(bundleName.ToLower())){
			assetBundleDictionary[bundleName.ToLower()].Unload(false);
			assetBundleDictionary.Remove(bundleName.ToLower());
		}
	}
	/// <summary>
	/// Unload(true) also destroys every asset loaded from the bundle, so instances that use those
	/// assets lose them.
	/// </summary>
	public void force_unload_resource_obj(string bundleName){
		if(assetBundleDictionary.ContainsKey(bundleName.ToLower())){
			assetBundleDictionary[bundleName.ToLower()].Unload(true);
			assetBundleDictionary.Remove(bundleName.ToLower());
		}
	}
	/// <summary>
	/// Opens the file with bundleName as given, not lowercased, yet caches it under the lowercased
	/// key.
	/// </summary>
	public Sprite load_resource_sprite(string bundleName, string pcPath, string objName){
       
        if (!assetBundleDictionary.ContainsKey(bundleName.ToLower()))
        {
            AssetBundle loadedBundle = AssetBundle.LoadFromFile(Application.persistentDataPath + "/files/" + bundleName);
            assetBundleDictionary[bundleName.ToLower()] = loadedBundle;
        }
        AssetBundle bundle = assetBundleDictionary[bundleName.ToLower()];
		return bundle.LoadAsset<Sprite>(objName);
	}
	public void unload_combat_object(){
		if(combatBundleObj!=null){
			combatBundleObj.Unload(false);
			combatBundleObj=null;
			combatObjName=string.Empty;
		}
	}
	/// <summary>
	/// Holds only one combat bundle at a time; asking for "b" while "a" is held unloads "a" first,
	/// and asking for "a" again reuses it.
	/// </summary>
	public UnityEngine.Object load_combat_object(string bundleName, string editorPath, string objName){
		if(combatBundleObj==null || combatObjName!=bundleName){
			unload_combat_object();
            combatBundleObj = AssetBundle.LoadFromFile(Application.persistentDataPath+"/files/"+bundleName);
			combatObjName=bundleName;
		}
        return combatBundleObj.LoadAsset(objName, typeof(GameObject));
	}
	/// <summary>
	/// Always reads from the data path's "PC AssetBundles" folder on every platform; Unload(false)
	/// after the loop keeps the returned objects usable.
	/// </summary>
	public UnityEngine.Object[] load_resource_obj_batch(string bundleName, string editorPath, string[] nameBatch){
        AssetBundle loadedBundle = AssetBundle.LoadFromFile(Application.dataPath + "/PC AssetBundles/" + bundleName);
        UnityEngine.Object[] returnObjs = new UnityEngine.Object[nameBatch.Length];
        for (int i = 0; i < nameBatch.Length; i++)
        {
            returnObjs[i] = loadedBundle.LoadAsset(nameBatch[i], typeof(GameObject));
        }
		loadedBundle.Unload(false);
		return returnObjs;
	}
	/// <summary>
	/// Never loads the bundle itself: it waits frame by frame until some other call has put the
	/// bundle in the dictionary, then puts the asset in asyncLoadResult, which the caller reads
	/// once the coroutine ends.
	/// </summary>
	public IEnumerator load_resource_obj_async(string bundleName, string objName){
		asyncLoadResult=null;
        if (!assetBundleDictionary.ContainsKey(bundleName.ToLower()))
        {
            while (!assetBundleDictionary.ContainsKey(bundleName.ToLower()))
            {
                yield return null;
            }
        }
        AssetBundleRequest fetchReq = assetBundleDictionary[bundleName.ToLower()].LoadAssetAsync(objName, typeof(UnityEngine.Object));
        while (!fetchReq.isDone)
        { 
            yield return null;
        }
        asyncLoadResult = fetchReq.asset;
	}
	/// <summary>
	/// Opens the bundle fresh without caching it, hands the sprite to the callback, then unloads
	/// with false so the sprite stays valid after the bundle is released.
	/// </summary>
	public IEnumerator load_resource_sprite_async(string bundleName, string spriteName, SpriteRetunAction callBack){
		AssetBundleCreateRequest assetBundleReq=AssetBundle.LoadFromFileAsync(Application.persistentDataPath+"/files/"+bundleName);
		while(!assetBundleReq.isDone){
			yield return null;
		}
		AssetBundleRequest resReq=assetBundleReq.assetBundle.LoadAssetAsync<Sprite>(spriteName);
		while(!resReq.isDone){
			yield return null;
		}
        callBack((Sprite)resReq.asset);
		assetBundleReq.assetBundle.Unload(false);
	}
	/// <summary>
	/// Only WindowsEditor uses the "PC AssetBundles" path here; every other platform, OSXEditor
	/// included, reads from persistentDataPath/files.
	/// </summary>
	public IEnumerator load_asset_bundle_async(string bundleName){
		loadingBundle=true;
		if(!check_bundle_loaded(bundleName.ToLower())){
			string assetBundlePath;
			if(Application.platform==RuntimePlatform.WindowsEditor){
				assetBundlePath=Application.dataPath+"/PC AssetBundles/"+bundleName.ToLower();
			}
			else {
				assetBundlePath=Application.persistentDataPath+"/files/"+bundleName.ToLower();
			}
			AssetBundleCreateRequest req=AssetBundle.LoadFromFileAsync(assetBundlePath);
			while(!req.isDone){
				yield return null;
			}
            if (req.assetBundle != null)
            {
                assetBundleDictionary[bundleName.ToLower()] = req.assetBundle;
            }
            else
            {
                // On Android a failed load is reported to analytics with a reason: a zero-byte
                // file, an unknown cause along with the file size, or a missing file.
                if (Application.platform == RuntimePlatform.Android)
                {
                    mixpanel.Value newValue = new mixpanel.Value();
                    if (File.Exists(Application.persistentDataPath + "/files/" + bundleName.ToLower()))
                    {
                        if (File.ReadAllBytes(Application.persistentDataPath + "/files/" + bundleName.ToLower()).Length == 0)
                        {
                            newValue["Reason"] = "File size is 0 bytes!";
                        }
                        else
                        {
                            newValue["Reason"] = "Unknown reason";
                            newValue["File Size"] = File.ReadAllBytes(Application.persistentDataPath + "/files/" + bundleName.ToLower()).Length + " bytes";

                        }

                    }
                    else
                    {
                        newValue["Exception Msg"] = "Requested file does not exist!";
                    }
                    AnalyticsScript.CurrentInstance.GASendExceptionData("AssetBundle "+bundleName+" failed to load!", newValue);
                }
            }
		}
		loadingBundle=false;
	}
	public bool check_bundle_loaded(string bundleName){
		return assetBundleDictionary.ContainsKey(bundleName.ToLower());
	}
	/// <summary>
	/// Replaces the dictionary built by the field initializer and sets the static reference that
	/// other scripts use to reach this manager.
	/// </summary>
	void Start(){
		assetBundleDictionary=new Dictionary<string, AssetBundle>();
		bundleManager=this;
	}


}
