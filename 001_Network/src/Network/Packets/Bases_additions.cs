/*
 * Client request packets for a set of server commands, each built as a text command line with
 * dash-prefixed arguments and handed to the Packet base together with the caller's callbacks. When
 * a reply arrives, every class that overrides ResponseParser walks the same XML shape: it finds
 * the /R/R result node and reads its CODE attribute. On ERROR it copies MSG into ErrorMSG, and on
 * OK it parses a payload under /R/P into a private field and sets IsOK. Where there is a payload,
 * the success callback is a closure built in the constructor that reads that field only when it is
 * invoked, so it delivers whatever the parser stored. Classes without a payload hand the caller's
 * success Action straight to the base.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Network.Packets {

  // Desk Info
  public class DesksInfo : Packet {
    /// <summary>
    /// Filled only by an OK reply; until then it is null, and the success closure reads it at call
    /// time rather than at construction.
    /// </summary>
    private TableInfo[] m_Tables;

    /// <summary>
    /// The base receives null for success because the real callback has to close over this
    /// instance, and C# does not allow this inside a constructor initializer; the closure is
    /// assigned in the body instead.
    /// </summary>
    public DesksInfo(TableInfo[] _Tables, Action<TableInfo[]> _Success, Action<string> _Failed)
      : base(string.Format("DESKSINFO -d{0}", GenerateTablesList(_Tables)), null, _Failed, null, true) {

      // The null check lets callers omit _Success; the same pattern is repeated by every
      // payload-carrying packet below.
      this.Success = () => { if (_Success != null) _Success(this.m_Tables); };
    }

    /// <summary>
    /// Builds the -d argument as comma-separated ServerID:ID pairs, e.g. tables (1,10) and (2,20)
    /// give "1:10,2:20", so the command becomes "DESKSINFO -d1:10,2:20"; an empty array yields
    /// "DESKSINFO -d".
    /// </summary>
    private static string GenerateTablesList(TableInfo[] _Tables) {
      // A null _Tables makes Select throw ArgumentNullException while the base-constructor
      // arguments are evaluated, so no packet is created.
      return string.Join(",", _Tables.Select(t => string.Format("{0}:{1}", t.ServerID, t.ID)).ToArray());
    }

    /// <summary>
    /// Runs once per reply; the rest of the class only sees the outcome through IsOK, ErrorMSG and
    /// m_Tables.
    /// </summary>
    public override void ResponseParser(XContainer _Packet) {
      try {
        // A reply without /R/R returns here with neither IsOK nor ErrorMSG touched, so both keep
        // whatever values they already held.
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        // A missing CODE counts as a malformed reply: the exception thrown next is caught below
        // and turned into the localized invalid-format message.
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in DESKSINFO response format: Cant find 'CODE' attribute in R node");

        // Comparison is exact and case-sensitive; any CODE other than ERROR or OK falls through
        // with nothing set.
        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // The desks are parsed before IsOK is raised, so an exception from TableInfo.ParseAll
          // skips the flag and goes to the catch.
          this.m_Tables = TableInfo.ParseAll(ExtensionXElement.SelectElements(_Packet, "/R/P/DESKS/DESK", null));
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }

  // Desk Info

  // FINDUSERS
  public class FindUsers : Packet {
    /// <summary>
    /// Holds the search result from /R/P/PLAYERS/BDY; null until an OK reply is parsed.
    /// </summary>
    private PlayerInfo[] m_Players;

    public FindUsers(string _Query, Action<PlayerInfo[]> _Success, Action<string> _Failed)
      : base(string.Format("FINDUSERS -q{0} -l20", UnityEngine.WWW.EscapeURL(_Query)), null, _Failed, null, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Players); };
    }

    /// <summary>
    /// Lookup by numeric ID with -u in place of -q; the fixed -l20 argument, the field and the
    /// reply handling are the same as for the text search.
    /// </summary>
    public FindUsers(ulong _ID, Action<PlayerInfo[]> _Success, Action<string> _Failed)
      : base(string.Format("FINDUSERS -u{0} -l20", _ID), null, _Failed, null, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Players); };
    }

    /// <summary>
    /// Same reply handling as DesksInfo; on OK the player entries are BDY nodes under /R/P/PLAYERS.
    /// </summary>
    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in FINDUSERS response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          this.IsOK = true;
          this.m_Players = PlayerInfo.ParseAll(ExtensionXElement.SelectElements(_Packet, "/R/P/PLAYERS/BDY", null), GameID.INVALID);
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // FINDUSERS

  // GETACHIEVEMENTS
  public class GetAchievements : Packet {
    /// <summary>
    /// Achievements of the player whose ID is sent with -p; null until an OK reply is parsed.
    /// </summary>
    private Achievement[] m_Achieves;

    public GetAchievements(ulong _ID, Action<Achievement[]> _Success, Action<string> _Failed)
      : base(string.Format("GETACHIEVEMENTS -p{0}", _ID), null, _Failed, null, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Achieves); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETACHIEVEMENTS response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // ACHIEVEMENT nodes sit under /R/P/ACHIEVEMENTS; a parse exception leaves IsOK unset and
          // takes the catch path.
          this.m_Achieves = Achievement.ParseAll(ExtensionXElement.SelectElements(_Packet, "/R/P/ACHIEVEMENTS/ACHIEVEMENT", null));
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETACHIEVEMENTS

  // GETBUDDYLIST
  public class GetBuddyList : Packet {
    /// <summary>
    /// Buddy entries from /R/P/BLST/BDY; null until an OK reply is parsed.
    /// </summary>
    private PlayerInfo[] m_BuddyList;

    /// <summary>
    /// The command has no arguments, and unlike the packets above it also forwards a cancel
    /// callback to the base.
    /// </summary>
    public GetBuddyList(Action<PlayerInfo[]> _Success, Action<string> _Failed, Action _Cancel)
      : base("GETBUDDYLIST", null, _Failed, _Cancel, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_BuddyList); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETBUDDYLIST response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          this.m_BuddyList = PlayerInfo.ParseAll(ExtensionXElement.SelectElements(_Packet, "/R/P/BLST/BDY", null), GameID.INVALID);
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETBUDDYLIST

  // GETCOLLECTION
  public class GetCollection : Packet {
    /// <summary>
    /// Single collection object built from the COLLECTION node of an OK reply.
    /// </summary>
    private Collection m_Collection;

    public GetCollection(Action<Collection> _Success, Action<string> _Failed, Action _Cancel)
      : base("GETCOLLECTION", null, _Failed, _Cancel, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Collection); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETCOLLECTION response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // If /R/P/COLLECTION is absent, the Collection constructor receives null; anything it
          // throws ends in the catch below with IsOK unset.
          this.m_Collection = new Collection(ExtensionXElement.SelectSingleElement(_Packet, "/R/P/COLLECTION", null));
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETCOLLECTION

  // GETCUPS
  public class GetCups : Packet {
    /// <summary>
    /// Maps cup ID to COUNT; the success closure hands the caller this same dictionary instance.
    /// </summary>
    private System.Collections.Generic.Dictionary<int, int> m_Cups;

    /// <summary>
    /// The player ID goes in -p; both failure and cancel callbacks are forwarded to the base.
    /// </summary>
    public GetCups(ulong _ID, Action<System.Collections.Generic.Dictionary<int, int>> _Success, Action<string> _Failed, Action _Canceled)
      : base(string.Format("GETCUPS -p{0}", _ID), null, _Failed, _Canceled, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Cups); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETCUPS response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // Parsed before IsOK is set, so an exception from ParseAllCups or GetIntAttr leaves the
          // flag unset.
          this.m_Cups = ParseAllCups(ExtensionXElement.SelectElements(_Packet, "/R/P/CUPS/CUP", null));
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }

    /// <summary>
    /// Turns CUP nodes into a dictionary; a null sequence yields an empty dictionary rather than
    /// null.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, int> ParseAllCups(System.Collections.Generic.IEnumerable<XElement> _Cups) {
      var cups = new System.Collections.Generic.Dictionary<int, int>();
      if (_Cups != null) {
        // The indexer assignment overwrites, so a repeated ID keeps the last count: CUP ID=3
        // COUNT=2 followed by CUP ID=3 COUNT=5 gives {3: 5}; a missing ID or COUNT attribute reads
        // as 0.
        foreach (XElement cup in _Cups)
          cups[ExtensionXElement.GetIntAttr(cup, "ID", 0)] = ExtensionXElement.GetIntAttr(cup, "COUNT", 0);
      }
      return cups;
    }
  }
  // GETCUPS

  // GETMESSAGETHREAD
  public class GetMessageThread : Packet {
    /// <summary>
    /// The thread parsed from /R/P/MSGTHREAD; null until an OK reply is parsed.
    /// </summary>
    private MessageThread m_MessageThread;

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETMESSAGETHREAD response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // Uses NetUtils.ParseMessageThread on the single MSGTHREAD node, the same helper
          // GetMessageThreads applies to each node of a list.
          this.m_MessageThread = NetUtils.ParseMessageThread(ExtensionXElement.SelectSingleElement(_Packet, "/R/P/MSGTHREAD", null));
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETMESSAGETHREAD

  // GETMESSAGETHREADS
  public class GetMessageThreads : Packet {
    /// <summary>
    /// The list of threads from /R/P/MSGTHREADS; null until an OK reply is parsed.
    /// </summary>
    private MessageThread[] m_Threads;

    public GetMessageThreads(Action<MessageThread[]> _Success, Action<string> _Failed)
      : base("GETMESSAGETHREADS", null, _Failed, null, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Threads); };
    }

    /// <summary>
    /// Public static so other code can reuse it; a null input gives an empty array instead of null.
    /// </summary>
    public static MessageThread[] ParseAllMessageThreads(System.Collections.Generic.IEnumerable<XElement> _Threads) {
      if (_Threads == null)
        return new MessageThread[0];
      // Keeps the document order of the nodes, and ToArray runs the parse immediately, so any
      // exception surfaces inside ResponseParser's try block.
      return _Threads.Select(t => NetUtils.ParseMessageThread(t)).ToArray();
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETMESSAGETHREADS response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          this.m_Threads = ParseAllMessageThreads(ExtensionXElement.SelectElements(_Packet, "/R/P/MSGTHREADS/MSGTHREAD", null));
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETMESSAGETHREADS

  // GETGIFTS
  public class GetProperty : Packet {
    /// <summary>
    /// The TOP attribute of the GIFTS node, or the empty string when that attribute is absent.
    /// </summary>
    private string m_TopProperty;
    /// <summary>
    /// Entries parsed from the GIFT children of GIFTS.
    /// </summary>
    private Property[] m_Properties;

    /// <summary>
    /// Sends GETGIFTS for the user ID given in -u; the success callback receives both the top value
    /// and the array, in that order.
    /// </summary>
    public GetProperty(ulong _ID, Action<string, Property[]> _Success, Action<string> _Failed)
      : base(string.Format("GETGIFTS -u{0}", _ID), null, _Failed, null, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_TopProperty, this.m_Properties); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETGIFTS response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // Unlike most packets here, a missing payload node is rejected explicitly: the throw
          // below lands in the catch and yields the invalid-format message.
          XElement gifts = ExtensionXElement.SelectSingleElement(_Packet, "/R/P/GIFTS", null);
          if (gifts == null)
            throw new Exception("Error in GETGIFTS response format: Cant find 'GIFTS' node in P node");
          this.m_TopProperty = ExtensionXElement.GetStrAttr(gifts, "TOP", string.Empty);
          // GIFT is selected relative to the GIFTS element found above, not from the document
          // root.
          this.m_Properties = Property.ParseAll(ExtensionXElement.SelectElements(gifts, "GIFT", null));
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETGIFTS

  // GETSETTINGS
  public class GetSettings : Packet {
    /// <summary>
    /// Push settings read from /R/P/SETTINGS/PUSHES; null until an OK reply is parsed.
    /// </summary>
    private PushSettings m_PushSettings;

    public GetSettings(Action<PushSettings> _Success, Action<string> _Failed)
      : base("GETSETTINGS", null, _Failed, null, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_PushSettings); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETSETTINGS response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // The PUSHES node is passed to NetUtils.ParsePushSettings as found, so when it is absent
          // the helper receives null.
          this.m_PushSettings = NetUtils.ParsePushSettings(ExtensionXElement.SelectSingleElement(_Packet, "/R/P/SETTINGS/PUSHES", null));
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETSETTINGS

  // GETSTRANGERS
  public class GetStrangers : Packet {
    /// <summary>
    /// Players from /R/P/STRANGERS/BDY, parsed with the same PlayerInfo.ParseAll call as the buddy
    /// list and the user search.
    /// </summary>
    private PlayerInfo[] m_Strangers;

    public GetStrangers(Action<PlayerInfo[]> _Success, Action<string> _Failed)
      : base("GETSTRANGERS", null, _Failed, null, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Strangers); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETSTRANGERS response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          this.m_Strangers = PlayerInfo.ParseAll(ExtensionXElement.SelectElements(_Packet, "/R/P/STRANGERS/BDY", null), GameID.INVALID);
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETSTRANGERS

  // GETTIME
  public class GetTime : Packet {
    /// <summary>
    /// Server timestamp from the VALUE attribute of /R/P/TIME; 0 until an OK reply is parsed.
    /// </summary>
    private long m_ServerTimestamp;

    /// <summary>
    /// Uses a different base constructor that takes two flags instead of callbacks, so Failed and
    /// Cancel are assigned afterwards in the body; the failure callback here takes no message
    /// string.
    /// </summary>
    public GetTime(Action<long> _Complete, Action _Fail = null, Action _Cancel = null)
      : base("GETTIME", true, false) {
      this.Success = () => { if (_Complete != null) _Complete(this.m_ServerTimestamp); };
      this.Failed = _Fail;
      this.Cancel = _Cancel;
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETTIME response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // A TIME node without a VALUE attribute gives 0L through the default argument.
          this.m_ServerTimestamp = ExtensionXElement.GetLongAttr(ExtensionXElement.SelectSingleElement(_Packet, "/R/P/TIME", null), "VALUE", 0L);
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETTIME

  // GETTRANSFERLIMIT
  public class GetTransferLimit : Packet {
    /// <summary>
    /// Limit value from the VALUE attribute of /R/P/LIMIT; 0 until an OK reply is parsed.
    /// </summary>
    private long m_Limit;

    public GetTransferLimit(Action<long> _Success, Action<string> _Failed)
      : base("GETTRANSFERLIMIT", null, _Failed, null, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Limit); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETTRANSFERLIMIT response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // A missing LIMIT node is rejected explicitly; the throw below is caught and reported as
          // the invalid-format message.
          XElement limit = ExtensionXElement.SelectSingleElement(_Packet, "/R/P/LIMIT", null);
          if (limit == null)
            throw new Exception("Error in GETTRANSFERLIMIT response format: Cant find 'LIMIT' attribute in P node");
          // Uses the two-argument GetLongAttr overload, without the explicit default the other
          // attribute reads pass.
          this.m_Limit = ExtensionXElement.GetLongAttr(limit, "VALUE");
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETTRANSFERLIMIT

  // GETUSEREVENTS
  public class GetUserEvents : Packet {
    /// <summary>
    /// Keeps the raw EVENT elements instead of parsed objects; the success closure processes them
    /// later.
    /// </summary>
    private System.Collections.Generic.IEnumerable<XElement> m_EventsNodes;
        
    /// <summary>
    /// Takes no caller callbacks; success means handing every event node to NetUtils.ProcessEvent
    /// together with the _Offline flag given at construction.
    /// </summary>
    public GetUserEvents(bool _Offline)
      : base("GETUSEREVENTS", true, true) {
      this.Success = () => {
        // Events are processed one by one in the order SelectElements returned them.
        foreach (XElement ev in this.m_EventsNodes)
          NetUtils.ProcessEvent(_Offline, ev);
      };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in GETUSEREVENTS response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // Only the node sequence is stored here; the events themselves are interpreted when
          // Success runs, not while the reply is parsed.
          this.m_EventsNodes = ExtensionXElement.SelectElements(_Packet, "/R/P/EVENTS/EVENT", null);
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // GETUSEREVENTS

  // INSTANTBUILDCOLLECTION
  public class InstantBuildCollection : Packet {
    /// <summary>
    /// Collection returned after the instant build, in the same COLLECTION node shape as
    /// GetCollection.
    /// </summary>
    private Collection m_Collection;

    /// <summary>
    /// string.Format with no arguments returns the literal unchanged, so the command is just
    /// INSTANTBUILDCOLLECTION.
    /// </summary>
    public InstantBuildCollection(Action<Collection> _Success, Action<string> _Failed)
      : base(string.Format("INSTANTBUILDCOLLECTION"), null, _Failed, null, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Collection); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in INSTANTBUILDCOLLECTION response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // Same construction as in GetCollection; a missing COLLECTION node reaches the
          // Collection constructor as null.
          this.m_Collection = new Collection(ExtensionXElement.SelectSingleElement(_Packet, "/R/P/COLLECTION", null));
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // INSTANTBUILDCOLLECTION

  // INVITEBUDDY
  public class InviteBuddy : Packet {
    /// <summary>
    /// Has no payload field, so the caller's Action goes straight to the base; player 42 and table
    /// 7 give "INVITEBUDDY -p42 -d7".
    /// </summary>
    public InviteBuddy(ulong _PlayerID, ulong _TableID, Action _Success, Action<string> _Failed)
      : base(string.Format("INVITEBUDDY -p{0} -d{1}", _PlayerID, _TableID), _Success, _Failed, null, true) {
    }
  }
  // INVITEBUDDY

  public class InviteBuddyWeeklyTn : Packet {
    /// <summary>
    /// Same shape as InviteBuddy with only the player ID in -p.
    /// </summary>
    public InviteBuddyWeeklyTn(ulong _PlayerID, Action _Success, Action<string> _Failed)
      : base( string.Format("INVITEBUDDYWEEKLYTN -p{0}", _PlayerID), _Success, _Failed, null, true) {
    }
  }

  // JOINTABLE
  public class JoinBlackjackTable : Packet {
    /// <summary>
    /// Table parsed from /R/P/DESK; stays null if the parsed table is not a BlackjackTableInfo.
    /// </summary>
    private BlackjackTableInfo m_Table;

    /// <summary>
    /// The bool becomes 1 or 0 in -r: table 7, place 2, amount 500 with auto-rebuy gives
    /// "BLACKJACK_JOIN -d7 -p2 -m500 -r1".
    /// </summary>
    public JoinBlackjackTable(ulong _TableID, int _Place, long _Amount, bool _AutoRebuy, Action<BlackjackTableInfo> _Success, Action<string> _Failed, Action _Cancel)
      : base(string.Format("BLACKJACK_JOIN -d{0} -p{1} -m{2} -r{3}", _TableID, _Place, _Amount, _AutoRebuy ? 1 : 0), null, _Failed, _Cancel, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Table); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in BLACKJACK_JOIN response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // The as cast gives null both when the DESK node yields no table and when it yields
          // another TableInfo subtype.
          this.m_Table = TableInfo.Parse(ExtensionXElement.SelectSingleElement(_Packet, "/R/P/DESK", null), false) as BlackjackTableInfo;
          // IsOK follows the cast result, so an OK reply with an unusable table ends with IsOK
          // false and no ErrorMSG set.
          this.IsOK = this.m_Table != null;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // JOINTABLE

  // JOINPOKERTABLE
  public class JoinPokerTable : Packet {
    /// <summary>
    /// Seat number taken from the D_PLACE attribute of /R/P/STATE; the success callback delivers
    /// this instead of a table object.
    /// </summary>
    private int m_Place;

    /// <summary>
    /// The amount arrives as a double and is cast to long, which truncates toward zero: 149.9 is
    /// sent as -m149 and -1.5 as -m-1.
    /// </summary>
    public JoinPokerTable(ulong _DeskID, int _Place, double _Amount, bool _AutoRebuy, Action<int> _Success, Action<string> _Failed, Action _Cancel)
      : base(string.Format("JOIN -d{0} -p{1} -m{2} -r{3}", _DeskID, _Place, (long)_Amount, _AutoRebuy ? 1 : 0), null, _Failed, _Cancel, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Place); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in JOIN response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // When the STATE node has no D_PLACE attribute, the place reads as 0.
          this.m_Place = ExtensionXElement.GetIntAttr(ExtensionXElement.SelectSingleElement(_Packet, "/R/P/STATE", null), "D_PLACE", 0);
          this.IsOK = true;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // JOINPOKERTABLE

  // JOINROULETTETABLE
  public class JoinRouletteTable : Packet {
    /// <summary>
    /// Table parsed from /R/P/TABLE and kept only if it is a RouletteTableInfo.
    /// </summary>
    private RouletteTableInfo m_Table;

    /// <summary>
    /// Unlike the blackjack and poker joins, there is no place argument; the bool maps to 1 or 0 in
    /// -r.
    /// </summary>
    public JoinRouletteTable(ulong _TableID, long _Amount, bool _AutoRebuy, Action<RouletteTableInfo> _Success, Action<string> _Failed, Action _Cancel)
      : base(string.Format("ROULETTE_JOIN -d{0} -m{1} -r{2}", _TableID, _Amount, _AutoRebuy ? 1 : 0), null, _Failed, _Cancel, true) {
      this.Success = () => { if (_Success != null) _Success(this.m_Table); };
    }

    public override void ResponseParser(XContainer _Packet) {
      try {
        XElement result = ExtensionXElement.SelectSingleElement(_Packet, "/R/R", null);
        if (result == null)
          return;
        XAttribute code = result.Attribute("CODE");
        if (code == null)
          throw new Exception("Error in ROULETTE_JOIN response format: Cant find 'CODE' attribute in R node");

        if (code.Value == "ERROR") {
          this.ErrorMSG = ExtensionXElement.GetStrAttr(result, "MSG");
        } else if (code.Value == "OK") {
          // Same cast-and-check rule as the blackjack join: an OK reply whose table is not a
          // RouletteTableInfo leaves m_Table null and IsOK false.
          this.m_Table = TableInfo.Parse(ExtensionXElement.SelectSingleElement(_Packet, "/R/P/TABLE", null), false) as RouletteTableInfo;
          this.IsOK = this.m_Table != null;
        }
      } catch (Exception e) {
        Print.LogException(e);
        this.ErrorMSG = Language.Get("ERROR_INVALID_RESPONSE_FORMAT", false, null);
      }
    }
  }
  // JOINROULETTETABLE

  // LEAVEBLACKJACKDESK
  public class LeaveBlackjackDesk : Packet {
    /// <summary>
    /// The (Action) cast gives the null a type, so the call binds to the base constructor whose
    /// failure parameter is a plain Action; only a success callback is supplied.
    /// </summary>
    public LeaveBlackjackDesk(ulong _DeskId, Action _Success)
      : base(string.Format("BLACKJACK_LEAVE -d{0}", _DeskId), _Success, (Action)null, null, true) {
    }
  }
  // LEAVEBLACKJACKDESK

  // LEAVEDESK
  public class LeavePokerDesk : Packet {
    /// <summary>
    /// Same constructor choice as LeaveBlackjackDesk, sending LEAVEDESK with the desk ID in -d.
    /// </summary>
    public LeavePokerDesk(ulong _DeskId, Action _Success)
      : base(string.Format("LEAVEDESK -d{0}", _DeskId), _Success, (Action)null, null, true) {
    }
  }
  // LEAVEDESK

  // LEAVETABLE
  public class LeaveRouletteTable : Packet {
    /// <summary>
    /// Same pattern again for roulette: ROULETTE_LEAVE with the table ID in -d and only a success
    /// callback.
    /// </summary>
    public LeaveRouletteTable(ulong _tableID, Action _Success)
      : base(string.Format("ROULETTE_LEAVE -d{0}", _tableID), _Success, (Action)null, null, true) {
    }
  }
  // LEAVETABLE
}
