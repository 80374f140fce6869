/*
 * Builds the sign-in commands for each supported login method. Each class formats its own command
 * line with flags such as -u, -t or -i and hands it to LoginBase along with the success, failure
 * and cancel callbacks. Every class reports success with the same Login.ResponseArgs, so one
 * handler for a login result works for all of them. Only LoginFacebook lets the caller choose the
 * last base argument; every other class passes false.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Network.Packets
{
    /// <summary>
    /// Signs in with a login name and password. Both are URL-escaped, so spaces or symbols in them
    /// are sent as escaped text and do not split the space-separated command. The command always
    /// ends with -s1.
    /// </summary>
    public class Login : LoginBase
    {
        /// <summary>
        /// Holds the data a successful sign-in delivers. The same type is the success argument for
        /// every login class in this file, so callers read fields such as Player, Tables or
        /// AuthToken in the same way whichever method was used.
        /// </summary>
        public class ResponseArgs
        {
            public double Lottery;
            public double FBBonus;
            public PlayerInfo Player;
            public TableInfo[] Tables;
            public DeskType[] DeskTypes;
            public DeskType[] ProDeskTypes;
            public SitNGoTournamentDeskType[] SitnGoTournamentDeskTypes;
            public ShootoutTournamentDeskType[] ShootoutTournamentDeskTypes;
            public Dictionary<int, Category> RouletteCategories;
            public Dictionary<int, Category> BlackjackCategories;
            public ShopClass[] ShopGroups;
            public float SellCoeff;
            public string AuthToken;
            public string SocNetworkAvatar;
            public bool AccountCreated;
            public List<GameInfo> Games;
            public bool AccountLinked;
            public int Value;
            public string ServerID;
            public bool EssentialUpdate;
            public string UpdatePath;
            public double MaxLotteryWin;
            public MarathonInfo MarathonInfo;
            public ABTest ABTest;
            public QuestInfo[] Quests;
            public CollectionInfo[] Collections;
            public AchievementGroup[] AchievementGroups;
            public WeeklyTournamentInfo[] WeeklyTournaments;
            public Dictionary<int, CupInfo> Cups;
            public Dictionary<int, CupPedestal> Pedestals;
            public bool HasFbRegBonus;
        }
        public Login(string _Login, string _Password, Action<ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGIN -u{0} -p{1} -s1", WWW.EscapeURL(_Login), WWW.EscapeURL(_Password)), _Success, _Failed, _Cancelled, false)
        {
        }
    }

    public class LoginFacebook : LoginBase
    {
        /// <summary>
        /// This is the only login whose last base argument comes from the caller (_Resend). The
        /// token goes after -t without escaping.
        /// </summary>
        public LoginFacebook(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled, bool _Resend) :
            base(string.Format("LOGINFACEBOOK -t{0}", _Token), _Success, _Failed, _Cancelled, _Resend)
        {
        }
    }

    public class LoginPSN : LoginBase
    {
        /// <summary>
        /// Sends the auth code after -t and the client id after -s, neither of them escaped.
        /// </summary>
        public LoginPSN(string _AuthCode, string _ClientId, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINPSN -t{0} -s{1}", _AuthCode, _ClientId), _Success, _Failed, _Cancelled, false)
        {
        }
    }

    public class LoginYahoo : LoginBase
    {
        /// <summary>
        /// Sends the token unescaped after -t.
        /// </summary>
        public LoginYahoo(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINYAHOO -t{0}", _Token), _Success, _Failed, _Cancelled, false)
        {
        }
    }

    public class LoginViber : LoginBase
    {
        /// <summary>
        /// Sends the token unescaped after -t, in the same form as the Yahoo login.
        /// </summary>
        public LoginViber(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINVIBER -t{0}", _Token), _Success, _Failed, _Cancelled, false)
        {
        }
    }

    public class LoginVk : LoginBase
    {
        /// <summary>
        /// The command order differs from the parameter order: the language goes after -l, before
        /// the auth key after -k.
        /// </summary>
        public LoginVk(string _UID, string _AuthKey, string _VkLanguage, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINVKONTAKTE -u{0} -l{1} -k{2}", _UID, _VkLanguage, _AuthKey), _Success, _Failed, _Cancelled, false)
        {
        }
    }

    public class LoginGuest : LoginBase
    {
        /// <summary>
        /// The nick is URL-escaped, so a guest name containing spaces stays one argument.
        /// </summary>
        public LoginGuest(string _Nick, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINGUEST -n{0}", WWW.EscapeURL(_Nick)), _Success, _Failed, _Cancelled, false)
        {
        }
    }

    public class LoginTango : LoginBase
    {
        /// <summary>
        /// Maps six values to -i, -u, -t, -d, -f and -s in that order. Every value except the app
        /// id is URL-escaped.
        /// </summary>
        public LoginTango(string _AppID, string _TangoID, string _Token, string _DisplayName, string _FirstName, string _LastName, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINTANGO -i{0} -u{1} -t{2} -d{3} -f{4} -s{5}", _AppID, WWW.EscapeURL(_TangoID), WWW.EscapeURL(_Token), WWW.EscapeURL(_DisplayName), WWW.EscapeURL(_FirstName), WWW.EscapeURL(_LastName)), _Success, _Failed, _Cancelled, false)
        {
        }
    }

    public class LoginAipinQQ : LoginBase
    {
        /// <summary>
        /// The app id goes in as given; the open id and the token are URL-escaped.
        /// </summary>
        public LoginAipinQQ(string _AppID, string _OpenId, string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINQQ -i{0} -u{1} -t{2}", _AppID, WWW.EscapeURL(_OpenId), WWW.EscapeURL(_Token)), _Success, _Failed, _Cancelled, false)
        {
        }
    }

    public class LoginOdnoklassniki : LoginBase
    {
        /// <summary>
        /// Sends the refresh token after -t, followed by a fixed -o1 flag.
        /// </summary>
        public LoginOdnoklassniki(string _RefreshToken, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINOD -t{0} -o1", _RefreshToken), _Success, _Failed, _Cancelled, false)
        {
        }
    }

    public class LoginWeb : LoginBase
    {
        /// <summary>
        /// Passes the token with -s instead of the -t used by most other token logins here.
        /// </summary>
        public LoginWeb(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINPOKERISTAPI -s{0}", _Token), _Success, _Failed, _Cancelled, false)
        {
        }
    }

    public class LoginToken : LoginBase
    {
        /// <summary>
        /// Sends a previously issued token unescaped after -t.
        /// </summary>
        public LoginToken(string _Token, Action<Login.ResponseArgs> _Success, Action<string> _Failed, Action _Cancelled) :
            base(string.Format("LOGINTOKEN -t{0}", _Token), _Success, _Failed, _Cancelled, false)
        {
        }
    }
}
