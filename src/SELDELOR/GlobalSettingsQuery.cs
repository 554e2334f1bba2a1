using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

namespace SELDELOR
{
	public class GlobalSettingsQuery : JsonQueryWWW
	{
		public static GlobalSettingsQuery Instance {get; private set; } 
		
		public GlobalSettingsQuery ()
		{
		}
		
		void OnEnable()
		{
			if(Instance != null && Instance != this)
			{
				Destroy(gameObject); //the first instance will be used, the rest will be destroyed
				return ;
			}
			
			// Keeps the object alive across scene loads so Instance stays usable after the first
			// scene.
			DontDestroyOnLoad(gameObject);
			Instance = this;
		}
		
		public IEnumerator getGlobalSettings(string gamecode, QueryResult result)
		{
			// Version 0 is sent when nothing has been cached yet.
			int cachedVersion = SecuredPlayerPrefs.getInt("_global_settings_ver" , 0);
			Hashtable param = new Hashtable();
			param["gamecode"] = gamecode;
			param["version"] = cachedVersion;
			yield return StartCoroutine(query("getGlobalSettings", "1.0", param, result));
			
			if(result.status != ErrorCodes.Success)
				yield break;
			
			// A null response means the server sent no "result" field, so the previously stored
			// settings are handed back instead.
			if(result.jsonResponse != null)
			{
				Hashtable response = (Hashtable)result.jsonResponse;
				// The number is unboxed as a double and then truncated, so 3.0 becomes 3. The
				// version key is removed before saving so that only the settings themselves are
				// stored.
				cachedVersion = (int)((double)response["version"]);
				response.Remove ("version");
				SecuredPlayerPrefs.setHashtable("_global_settings" , response);
				SecuredPlayerPrefs.setInt("_global_settings_ver" , cachedVersion );
				SecuredPlayerPrefs.save();
			}
			else
			{
				result.jsonResponse = SecuredPlayerPrefs.getHashtable("_global_settings" , null);
			}
		}
	}
	
	public class QueryResult
	{
		/// <summary>
		/// Derived from status, so it is true only when status equals ErrorCodes.Success.
		/// </summary>
		public bool success { get { return status == ErrorCodes.Success; } }
		public object jsonResponse;
		public string status;
		public string errorMsg;

		public void setError(string errorCode, string message)
		{
			jsonResponse = null;
			status = errorCode;
			errorMsg = message;
		}
		
		
		public void setSuccess(object response)
		{
			jsonResponse = response;
			status = ErrorCodes.Success;
			errorMsg = string.Empty;
		}
	}
	
	public class JsonQueryWWW : MonoBehaviour
	{
		public string ServerURL = "http://localhost/lrgleaderboard/query.php";
		public float TimeOut = 5.0f;
		
		/// <summary>
		/// Holds WWW objects abandoned on timeout; each is disposed only once its download
		/// finishes.
		/// </summary>
		private List<WWW> mPendingDisposeWWWs = new List<WWW>();
		
		public IEnumerator query(string action, string version, System.Object param, QueryResult result)
		{
			// The request body has the shape {"version":..., "action":..., "params":...}; params
			// is omitted when null.
			Hashtable root = new Hashtable();
			root["version"] = version;
			root["action"] = action;
			if(param != null) root["params"] = param;
			string jsonEncodeStr = root.toJson();
			byte[] jsonEncodeBytes = Encoding.UTF8.GetBytes(jsonEncodeStr);
			
			WWW www = new WWW(ServerURL, jsonEncodeBytes);
			// Real time is used so that the timeout does not depend on Time.timeScale.
			float timeOutTime = Time.realtimeSinceStartup + TimeOut;
			while(!www.isDone && Time.realtimeSinceStartup < timeOutTime)
			{
				yield return null;
			}
			
			if(!www.isDone || Time.realtimeSinceStartup >= timeOutTime)
			{
				// Handed to the deferred disposer rather than disposed here, because the download
				// is still running.
				disposeWWW(www);
				if(result != null) result.setError(ErrorCodes.Timeout, "Connection timed out!");
				yield break;
			}
			
			if(www.error != null)
			{
				if(result != null) result.setError(ErrorCodes.HTTPError, www.error);
				www.Dispose();
				yield break;
			}
			
			DebugUtils.Log(www.text);
			
			//json is backward compatible, but the client not, because it will be outdated, so we must check the root element first
			Hashtable response = www.text.hashtableFromJson();
			if(response == null)
			{
				if(result != null) result.setError("BAD_JSON_FORMAT", "Bad json format received:\n"+ www.text);
				www.Dispose();
				yield break;
			}
			
			// A server-side failure arrives as a non-SUCCESS "status" with a "message", and both
			// are copied into the result.
			if((string)response["status"] != ErrorCodes.Success)
			{
				if(result != null) result.setError((string)response["status"], (string)response["message"]);
				www.Dispose();
				yield break;
			}
			
			if(result != null)
			{
				// A success with no "result" key gives a null jsonResponse, which
				// getGlobalSettings reads as "keep the cached settings".
				object jsonResponse = response.ContainsKey("result") ? response["result"] : null;
				result.setSuccess(jsonResponse);
			}
			www.Dispose();
		}
		
		private void disposeWWW(WWW www)
		{
			mPendingDisposeWWWs.Add(www);
			// The disposer coroutine is started only when the list goes from empty to one entry;
			// it keeps looping while entries remain.
			if(mPendingDisposeWWWs.Count == 1)
			{
				StartCoroutine(wwwDisposer());
			}
		}
		
		private IEnumerator wwwDisposer()
		{
			while(mPendingDisposeWWWs.Count > 0)
			{
				int i = 0;
				// The index is not advanced after a removal, so whatever item then sits at slot i
				// is checked next.
				while(i < mPendingDisposeWWWs.Count)
				{
					WWW www = mPendingDisposeWWWs[i];
					if(www.isDone)
					{
						www.Dispose();
						CollectionHelper.FastRemove(mPendingDisposeWWWs, i);
					}
					else
					{
						i++;
					}
				}
				
				yield return null;
			}
		}
	}
	
	
	public static class ErrorCodes
	{
		public static string Success = "SUCCESS";
		public static string Timeout = "TIMEOUT";
		public static string HTTPError = "HTTP_ERROR";
		public static string SessionExpired = "INVALID_VERSION";
		public static string VersionMismatch = "VERSION_MISMATCH";
		public static string InvalidAction = "INVALID_ACTION";
		public static string InvalidParam = "INVALID_PARAMETER";
		public static string UserNotRegistered = "USER_NOT_REGISTERED";
	}
}
