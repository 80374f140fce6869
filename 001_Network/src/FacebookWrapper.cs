/*
 * Forwards Facebook login, session, dialog and Graph calls to the Prime31 Android plugin
 * (FacebookAndroid) and its shared Facebook instance. Login builds a read-permission list from
 * remote config, falling back to email and user_friends. When a local session already exists, it
 * asks the server whether that session still holds, then either reports the open session to
 * FacebookManager or logs in again. The dialog and token-validation methods call their completion
 * callbacks synchronously with empty strings.
 */
using Prime31;
using System.Collections.Generic;
using System.Linq;
public class FacebookWrapper
{
	public enum SocialDialogType
	{
		ShareDialog,
		GameDialog
	}

	public static void init()
	{
		FacebookAndroid.init(true);
	}

	public static void logout()
	{
		FacebookAndroid.logout();
	}

	public static string getAccessToken()
	{
		return FacebookAndroid.getAccessToken();
	}

	public static bool isSessionValid()
	{
		return FacebookAndroid.isSessionValid();
	}

	public static void login()
	{
		// The remote list is used only if it still has an entry after blanks are removed. For
		// example, a config of {"", ""} filters to nothing, so the default pair is chosen instead.
		string[] permissions = RemoteConfig.FBReadPermissionList != null && Utility.RemoveEmptyStrings(RemoteConfig.FBReadPermissionList).Length > 0 ? RemoteConfig.FBReadPermissionList : new string[] { "email", "user_friends" };
		// Filtered again because a chosen remote list may itself contain blank entries.
		permissions = Utility.RemoveEmptyStrings(permissions);

		if (!isSessionValid())
		{
			FacebookAndroid.loginWithReadPermissions(permissions);
		}
		else
		{
			// With a local session, the server check decides the outcome. If valid, sessionOpened
			// receives the current token, the same event a fresh login produces. If invalid, a
			// full read-permission login runs.
			Facebook.instance.checkSessionValidityOnServer(delegate(bool isValid)
			{
				Print.LogError("Facebook session is valid on server " + isValid);
				if (isValid)
				{
					FacebookManager.instance.sessionOpened(getAccessToken());
				}
				else
				{
					FacebookAndroid.loginWithReadPermissions(permissions);
				}
			});
		}
	}

	public static List<object> getSessionPermissions()
	{
		return FacebookAndroid.getSessionPermissions();
	}

	/// <summary>
	/// Merges the remote write list (or nothing, when it is null or empty) with the caller's
	/// permissions, strips blanks, and sends them through a read-permission login.
	/// </summary>
	public static void reauthorizeWithReadPermissions(string[] _Permissions)
	{
		string[] permissionList;
		if (RemoteConfig.FBWritePermissionList != null && RemoteConfig.FBWritePermissionList.Length > 0)
		{
			permissionList = RemoteConfig.FBWritePermissionList;
		}
		else
		{
			permissionList = new string[0];
		}

		permissionList = Utility.RemoveEmptyStrings(Utility.Concat(permissionList, _Permissions));

		FacebookAndroid.loginWithReadPermissions(permissionList);
	}

	/// <summary>
	/// Only logs, then hands the callback two empty strings immediately. A null callback is
	/// skipped.
	/// </summary>
	public static void validateAccessToken (System.Action<string, string> _Callback)
	{
		Print.Log("FacebookWrapper.validateAccessToken");

		if (_Callback != null)
		{
			_Callback(string.Empty, string.Empty);
		}
	}

	public static void showDialog(SocialDialogType _DialogType, Dictionary<string, object> _Parameters, System.Action<string> _CompletionHandler = null)
	{
		// A null dictionary is replaced with an empty one so the ContainsKey checks below cannot
		// throw.
		Dictionary<string, object> parameters = _Parameters != null ? _Parameters : new Dictionary<string, object>();

		switch (_DialogType)
		{
			case SocialDialogType.GameDialog:
				FacebookGameRequestContent gamerequest = new FacebookGameRequestContent();
				if (parameters.ContainsKey("title") == true)
				{
					// Each cast throws InvalidCastException if the stored value is not a string.
					gamerequest.title = (string)parameters["title"];
				}
				if (parameters.ContainsKey("message") == true)
				{
					gamerequest.message = (string)parameters["message"];
				}
				if (parameters.ContainsKey("to") == true)
				{
					// "to" is a comma-separated id list, for example "12,34" becomes ["12","34"].
					// Entries are not trimmed, so "12, 34" keeps a leading space on the second id.
					gamerequest.recipients = ((string)parameters["to"]).Split(',').ToList();
				}

				FacebookAndroid.showGameRequestDialog(gamerequest);
				break;
			case SocialDialogType.ShareDialog:
				FacebookAndroid.showFacebookShareDialog(parameters);
				break;
		}

		// Runs as soon as the dialog is requested, with an empty string, whatever the user then
		// does in it.
		if (_CompletionHandler != null)
		{
			_CompletionHandler(string.Empty);
		}
	}

	public static void graphRequest(string path, HTTPVerb verb, System.Action<string, object> completionHandler)
	{
		graphRequest(path, verb, null, completionHandler);
	}

	public static void graphRequest(string path, HTTPVerb verb, Dictionary<string, object> parameters, System.Action<string, object> completionHandler)
	{
		Print.Log("xxx FacebookWrapper.graphRequest path = " + path.ToString());
		// Sets the shared instance's debug flag on every request, and it stays set for later
		// calls.
		Facebook.instance.debugRequests = true;
		Facebook.instance.graphRequest(path, verb, parameters, completionHandler);
	}

	public static void post(string path, Dictionary<string, object> parameters, System.Action<string, object> completionHandler)
	{
		Facebook.instance.post(path, parameters, completionHandler);
	}
}
