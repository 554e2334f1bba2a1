/*
 * Plain data types for the Facebook wrapper: error code strings, a user profile, an incoming app
 * request, and FBRequestResult. FBRequestResult is the status object that each FBManager coroutine
 * fills in and polls.
 */
using UnityEngine;


namespace Social.FBWrapper
{
	public static class FBError
	{
		/// <summary>
		/// These codes are stored in FBRequestResult.ErrorMessage; SUCCESS is also its initial
		/// value.
		/// </summary>
		public static string SUCCESS = "SUCCESS";
		public static string DB_FAILED_REG = "DB_FAILED_TO_REGISTER";

		public static string NOT_LOGGED_IN = "USER_NOT_LOGGED_IN";
		public static string FAILED_LOGIN = "USER_FAILED_LOGIN";
		public static string USER_CANCELLED = "USER_CANCELLED";
		public static string USER_NO_SEND_REQUEST = "USER_NO_SEND_REQUEST";
		public static string PERMISSION_NOT_FOUND = "PUBLISH_PERMISSION_NOT_FOUND";
		public static string USER_NO_LIKE = "USER_NO_LIKE_ON_PAGE";
		public static string COMMON_ERROR = "COMMON_NETWORK_ERROR";
	}
	
	public class FBUser
	{
		public string Name;
		public string FirstName;
		public string LastName;
		public string Email;
		public string UserId;
		public string Gender;
		public string Locale;
		
		public FBUser(string uid, string name, string firstName, string lastName, string email, string gender, string locale)
		{
			UserId = uid;
			Name = name;
			FirstName = firstName;
			LastName = lastName;
			Email = email;
			Gender = gender;
			Locale = locale;
		}
	}

	public class FBUserAppRequest
	{
		public string From;
		public string FromId;
		public string Data;
		public string Message;
		public string RequestId;
		public FBUserAppRequest(string id, string from, string fromId, string msg) 
		{
			RequestId = id;
			From = from;
			FromId = fromId;
			Message = msg;
			// Left null when the request carried no data payload.
			Data = null;
		}

		public FBUserAppRequest(string id, string from, string fromId, string msg, string data) 
		{
			RequestId = id;
			From = from;
			FromId = fromId;
			Message = msg;
			Data = data;
		}
	}

	public class FBRequestResult
	{
		public bool Success;
		/// <summary>
		/// Set by the SDK callback. FBManager coroutines poll it every frame, so it must be false
		/// before a call starts.
		/// </summary>
		public bool Finished;
		public int UserCount;
		public string ErrorMessage;

		public FBRequestResult()
		{
			ErrorMessage = FBError.SUCCESS;
		}

		/// <summary>
		/// Clears only the two flags; ErrorMessage and UserCount keep their last values when a
		/// result is reused.
		/// </summary>
		public void Reset()
		{
			Success = false;
			Finished = false;
		}
	}
}
