/*
 * Looks up, by child name, the transforms and components of a blackjack table scene that other
 * code uses to place cards, chips and labels. Init must run before the properties are read, since
 * they stay null until then. It builds three player seat configs and ten dealer chip trays filled
 * from a TrayPositions component. It also finds the dealer hand, deck, payout and insurance
 * points, two of which sit under the GUI camera of the passed game. Each seat config holds hand
 * configs for the unsplit and split layouts, and each hand config holds three chip stack points
 * plus card and score points.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlackjackTableSetup : MonoBehaviour
{
    public List<PlayerPlaceConfig> PlayerPlaces { get; private set; }
    public List<BlackjackDealerTray> DealerTrays { get; private set; }
    public Transform DealersHand { get; private set; }
    public Transform Deck { get; private set; }
    public Transform DeckBox { get; private set; }
    public Transform PyaoutWinPlace { get; private set; }
    public List<Transform> LosePlaces { get; private set; }
    public Transform InsurancePlace { get; private set; }
    public Transform DealerCardUpPoint { get; private set; }
    public Transform Shoose { get; private set; }
    public Transform UpPlayerPoint { get; private set; }
    public Transform DealerScoresPlace { get; private set; }
    public BlackjackTrayMaster TrayMaster { get; private set; }

    public float PlaneY
    {
        // A fixed height, returned as is and not read from the scene.
        get { return 2.781f; }
    }

    public void Init(Blackjack _BJ)
    {
        InitPlayerPlaces();
        InitDealerTrays();
        PyaoutWinPlace = transform.FindChild("PyaoutWinPlace");
        InsurancePlace = transform.FindChild("InsurancePlace");
        Shoose = transform.FindChild("Shoose");

        TrayMaster = transform.FindChild("PlayersTray").gameObject.GetComponent<BlackjackTrayMaster>();
        DealersHand = transform.FindChild("DealersHand").FindChild("DealerCardBottomPoint");
        // These two points are looked up under the passed game's GUI camera, not under this
        // table's transform.
        DealerCardUpPoint = _BJ.GUICamera.transform.FindChild("DealerCardUpPoint");
        UpPlayerPoint = _BJ.GUICamera.transform.FindChild("UpCardPoint");
        DealerScoresPlace = transform.FindChild("DealersHand").FindChild("HandStatusPlace");

        Deck = transform.FindChild("Deck");
        DeckBox = transform.FindChild("DeckBox");

        // The lose places list starts empty, and Init adds nothing to it.
        LosePlaces = new List<Transform>();
    }

    private void InitDealerTrays()
    {
        DealerTrays = new List<BlackjackDealerTray>();
        Transform dealerPlace = transform.FindChild("DealersTray");
        // Reading material from the renderer gives that renderer's own material instance, and all
        // ten dealer trays share it.
        Material material = dealerPlace.gameObject.GetComponent<MeshRenderer>().material;

        // Exactly ten trays are made, numbered 0 to 9, each with empty position and rotation
        // lists.
        for (int i = 0; i < 10; i++)
        {
            BlackjackDealerTray dealerTray = new BlackjackDealerTray();
            dealerTray.TrayMaterial = material;
            dealerTray.TrayPos = new List<Vector3>();
            dealerTray.TrayRot = new List<Quaternion>();
            dealerTray.TrayNum = i;
            DealerTrays.Add(dealerTray);
        }

        TrayPositions trayPositions = dealerPlace.GetComponent<TrayPositions>();

        // Entry j of the component's trays fills dealer tray j in chip order, keeping positions
        // and rotations aligned by index. Dealer trays with no matching entry keep empty lists.
        for (int j = 0; j < trayPositions.Trays.Length; j++)
        {
            for (int n = 0; n < trayPositions.Trays[j].Chips.Length; n++)
            {
                DealerTrays[j].TrayPos.Add(trayPositions.Trays[j].Chips[n].Position);
                DealerTrays[j].TrayRot.Add(trayPositions.Trays[j].Chips[n].Rotation);
            }
        }
    }

    private void InitPlayerPlaces()
    {
        PlayerPlaces = new List<PlayerPlaceConfig>();

        // Three seats are read from the children named "0", "1" and "2" under PlayerPlacesConfig.
        for (int i = 0; i < 3; ++i)
        {
            PlayerPlaces.Add(InitPlayerPlace(i));
        }
    }

    private PlayerPlaceConfig InitPlayerPlace(int _Index)
    {
        Transform configRoot = transform.FindChild("PlayerPlacesConfig").FindChild(_Index.ToString());
        Transform trayPlace = configRoot.FindChild("TrayPlace");
        Transform handsRoot = configRoot.FindChild("HandsRoot");
        Transform betPlace = configRoot.FindChild("BetPlace");
        Transform avatarPlace = configRoot.FindChild("AvatarPlace");
        Transform insuranceRoot = configRoot.FindChild("Insurance");
        Transform insurancePlate = configRoot.FindChild("InsurancePay");
        Transform betZone = configRoot.FindChild("BetZone");
        Transform stackValue = configRoot.FindChild("StackValue");

        PlayerPlaceConfig config = new PlayerPlaceConfig(trayPlace.GetComponent<BlackjackChipTray>(),
                                                         handsRoot,
                                                         betPlace,
                                                         avatarPlace,
                                                         insuranceRoot,
                                                         insurancePlate,
                                                         betZone,
                                                         stackValue);

        return config;
    }

    /// <summary>
    /// Holds the scene points for one seat. The hand layouts are built in the constructor from the
    /// "Hands1" and "Hands2" children of the hands root.
    /// </summary>
    public class PlayerPlaceConfig
    {
        public PlayerPlaceConfig(BlackjackChipTray _TrayPlace,
                                 Transform _HandsRoot,
                                 Transform _BetPlace,
                                 Transform _AvatarPlace,
                                 Transform _Insurance,
                                 Transform _InsurancePay,
                                 Transform _BetsZone,
                                 Transform _StackValue)
        {
            StackValue = _StackValue;
            TrayPlace = _TrayPlace;
            BetPlace = _BetPlace;

            BetsZone = _BetsZone;
            // Init hand place.

            HandUp = _HandsRoot.FindChild("CardsPlace");

            // Hands[0] holds one hand read from Hands1/Hand0. Hands[1] holds two hands read from
            // Hands2/Hand0 and Hands2/Hand1.
            Hands = new HandPlaceConfig[2][];

            for (int i = 1; i <= 2; ++i)
            {
                Hands[i - 1] = new HandPlaceConfig[i];

                Transform curHandRoot = _HandsRoot.FindChild("Hands" + i);

                for (int j = 0; j < i; ++j)
                {
                    Hands[i - 1][j] = new HandPlaceConfig(curHandRoot.FindChild("Hand" + j));
                }
            }

            Insurance = _Insurance;
            InsurancePay = _InsurancePay;
            AvatarPlace = _AvatarPlace;
        }

        public Transform Insurance { get; private set; }
        public Transform InsurancePay { get; private set; }

        public BlackjackChipTray TrayPlace { get; private set; }

        // First index mean split depth without split - 0, with split - 1
        // Second index stands for hand index 0 or 1 when depth = 1.
        public HandPlaceConfig[][] Hands { get; private set; }

        public Transform BetPlace { get; private set; }

        public Transform AvatarPlace { get; private set; }

        public Transform HandUp { get; private set; }

        public Transform BetsZone { get; private set; }

        public Transform StackValue { get; private set; }

        /// <summary>
        /// The number of hands passed selects the layout, and the position of the matching Number
        /// selects the hand inside it. Example: Numbers 4 and 7 with _Id 7 give Hands[1][1]. With
        /// no match, or no hands passed, the single unsplit hand Hands[0][0] is returned.
        /// </summary>
        public HandPlaceConfig GetHand(int _Id, params BlackjackHandInfo[] _Ids)
        {
            for (int i = 0; i < _Ids.Length; i++)
            {
                if (_Ids[i].Number == _Id)
                {
                    return Hands[_Ids.Length - 1][i];
                }
            }

            return Hands[0][0];
        }

        /// <summary>
        /// Works the same as the overload above, but compares plain hand numbers.
        /// </summary>
        public HandPlaceConfig GetHand(int _Id, params int[] _Ids)
        {
            for (int i = 0; i < _Ids.Length; i++)
            {
                if (_Ids[i] == _Id)
                {
                    return Hands[_Ids.Length - 1][i];
                }
            }

            return Hands[0][0];
        }
    }

    public class HandPlaceConfig
    {
        /// <summary>
        /// Every hand gets exactly three chip stack points, named StackPlace0 to StackPlace2, plus
        /// card and score points.
        /// </summary>
        public HandPlaceConfig(Transform _HandRoot)
        {
            HandRoot = _HandRoot;

            StackPlaces = new List<Transform>();

            StackPlaces.Add(_HandRoot.FindChild("StackPlace0"));
            StackPlaces.Add(_HandRoot.FindChild("StackPlace1"));
            StackPlaces.Add(_HandRoot.FindChild("StackPlace2"));

            CardPlace = _HandRoot.FindChild("CardsPlace");
            ScoresPlace = _HandRoot.FindChild("HandStatusPlace");
        }

        public Transform HandRoot { get; private set; }

        public Transform CardPlace { get; private set; }

        public List<Transform> StackPlaces { get; private set; }

        public Transform ScoresPlace { get; private set; }
    }
}
