/*
 * Opens companion game apps from store links that carry attribution parameters. It can also find
 * an installed app's launch scheme and pass login data to a content provider. The public Open
 * overloads share one private path: look up the game's info, check that it is enabled and has an
 * app URL, then add my_campaign and my_placement to the query. Opening the URL goes through
 * ShowAlertDialog. When tables are in play, the user must confirm before the app opens; otherwise
 * it opens at once. Open returns true once the checks pass, even if the user later declines the
 * dialog.
 */
using System;
using System.Text;
using UnityEngine;

public class ExternalApp
{
    /// <summary>
    /// Each name, lowercased, becomes the my_campaign value. For example, PROFILE_CUPS gives
    /// "profile_cups".
    /// </summary>
    public enum Location
    {
        ACHIEVEMENTS,
        WINDOW_ACHIEVEMENTS,
        FRIEND_INVITE,
        FRIEND_STARTS_PLAY,
        MORE_GAMES,
        DAILY_QUESTS,
        FRIENDS_PLAYING,
        TABLES,
		PROFILE_WINDOW,
		PROFILE_OUR_GAMES,
		PROFILE_CUPS,
		PROFILE_COLLECTIONS,
		TABLE_PROFILE_OUR_GAMES,
		TABLE_PROFILE_CUPS,
		TABLE_PROFILE_COLLECTIONS,
    }

    public ExternalApp() { }
    
    public static bool Open(GameID _GameID, Location? _Location = null)
    {
        return Open(_GameID, null, _Location);
    }
    
    public static bool OpenProfileCups(Location? _Location = null)
    {
        return Open(GameID.POKER, "?cmd=cups", _Location);
    }
    
    public static bool OpenProfileCollections(Location? _Location = null)
    {
        return Open(GameID.POKER, "?cmd=collections", _Location);
    }
    
    public static bool OpenTable(TableInfo _Info, Location? _Location = null)
    {
        // A table ID of ulong.MaxValue means no specific desk, so the query is empty and only the
        // app is opened.
        string query = (_Info.ID != ulong.MaxValue) ? string.Format("?cmd=playnow&server_id={0}&desk_id={1}", (_Info.ServerID + string.Empty), _Info.ID) : string.Empty;
        return Open(_Info.GameID, query, _Location);
    }

    public static string GetLaunchUrlByGameInfo(GameInfo _GameInfo)
    {
        string appUrl = string.Empty;

        if (_GameInfo != null && !string.IsNullOrEmpty(_GameInfo.LaunchURL))
        {
            // LaunchURL holds comma-separated schemes. The first one that HWUtils reports as
            // openable is returned with "://" added, and an empty string means none was found.
            var urlArray = _GameInfo.LaunchURL.Split(new char[] { ',' });
            foreach (var item in urlArray)
            {
                var url = item + "://";
                if (HWUtils.canOpenUrl(url))
                {
                    appUrl = url;
                    break;
                }
            }
        }

        return appUrl;
    }

	public static bool ShareLoginData()
	{        
		if (AppConfig.CONTENT_PROVIDER != null)
		{
			string loginType = string.Empty;
			// Login types not listed here are passed on as an empty string.
			switch(Account.instance.LoginType)
			{
				case AccountType.Facebook:
					loginType = "facebook";
				break;
				case AccountType.Guest:
					loginType = "guest";
				break;
				case AccountType.Roulette:
					loginType = "normal";
					break;
				case AccountType.Viber:
					loginType = "viber";
				break;
			}
			HWUtils.setLastLoginInfo(Account.instance.AuthToken, loginType, Account.instance.ViberToken, Account.instance.Magic);
		}
        
        // Returns true whether or not a content provider was set.
        return true;
    }

    #region PRIVATE
    
    private static bool Open(GameID _GameID, string _Query, Location? _Location = null)
    {
        var gameInfo = Account.instance.GetInfoByGameID(_GameID);
        
        if (gameInfo == null || !gameInfo.IsEnabled(true) || string.IsNullOrEmpty(gameInfo.AppURL))
            return false;
		
		Print.Log("Open app in store: " + gameInfo.AppURL);
		
		//- Add attribution params
		var builder = new System.UriBuilder(gameInfo.AppURL);
		var queryValues = new UrlTools.HttpValueCollection();
		// The existing query of the store URL is parsed first, so its parameters are kept
		// alongside the two attribution values.
		UrlTools.HttpUtility.ParseQueryString(builder.Query, Encoding.UTF8, queryValues);
		// With no location, my_campaign is still added, with an empty value.
		queryValues["my_campaign"] = _Location.HasValue ? _Location.Value.ToString().ToLowerInvariant() : string.Empty;
		queryValues["my_placement"] = HWUtils.getBundleIdentifier();
		builder.Query = queryValues.ToString();
		string path = builder.ToString();
		
		Print.Log("open app url = " + path);
		
		ShowAlertDialog(gameInfo, () =>
		{
			// The path with attribution parameters and the game-specific query such as "?cmd=cups"
			// are passed to UrlProcessor separately.
			UrlProcessor.Open(path, true, _Query);
		});
		
        return true;
    }

    private static void ShowAlertDialog(GameInfo _GameInfo, Action _Action)
    {
        if (TableManager.instance.HasPlayingTables(true))
        {
            // Only the positive button carries the action. Choosing no, or closing the dialog,
            // opens nothing.
            UIDialogText.Instantiate(
                "LEAVE_TABLE_DIALOG", 
                Language.Format("EXTERNAL_APP_OPEN_WARNING_TITLE", _GameInfo.Title), 
                Language.Get("EXTERNAL_APP_OPEN_WARNING_DESC"),
                new UIContentButton[] {
                    new UIContentButton() { Text = Language.Get("DIALOG_QUIT_NO") },
                    new UIContentButton() { Text = Language.Get("DIALOG_QUIT_YES"), Type = UIContentButton.ButtonType.Positive, Delegate = _Action, HotKey = KeyCode.Return }
                });
        }
        else if (_Action != null)
        {
            _Action();
        }
    }

    #endregion
}
