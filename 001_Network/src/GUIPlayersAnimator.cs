/*
 * Lays out the seated players' avatar views and the sit and invite chair buttons over a roulette
 * table. It projects each chair's 3D anchor from the table camera into GUI space, and it rebuilds
 * the layout every frame. Players are registered and unregistered by ID, and each one's seat lives
 * in PlayerRoulette.PlaceIndex. InitIndex and GetFreePlaceIndex hand out seats to unseated
 * players, and RebasePlayer swaps seats behind fade-out and fade-in callbacks. Each frame, Update
 * refreshes the buttons and watches for camera view-mode changes; in HD it glides avatars between
 * their old and new anchors, and UpdateViewFade fades everything while the camera animates to or
 * from Spin. Instantiate must run before Init, and Update does nothing until Init has set
 * m_Inited.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[AddComponentMenu("GUI/Scripts/PlayersAnimator")]
public class GUIPlayersAnimator : UINode
{
    /// <summary>
    /// Per-player animation record: PrevRect and PrevWorldPos hold the settled state, NewWorldPos
    /// holds the target anchor of a camera-mode glide, and Scale holds the size change that the
    /// glide applies through transform scale.
    /// </summary>
    private class PlayerViewDesc
    {
        public GUIPlayerView PlayerView;

        /// <summary>
        /// Last settled GUI rect. A width of 0 means it was never measured, and then Update will
        /// not start a glide for this player.
        /// </summary>
        public Rect    PrevRect;
        public Vector3 PrevWorldPos;
        /// <summary>
        /// Vector3.zero is read as "no target yet" when a glide ends in Update.
        /// </summary>
        public Vector3 NewWorldPos = Vector3.zero;
        /// <summary>
        /// New size minus PrevRect size; only x is used, as a ratio of PrevRect.width, to grow the
        /// view during a glide.
        /// </summary>
        public Vector2 Scale;
        /// <summary>
        /// True from the start of a seat-change fade-out until its callback runs. While it is set,
        /// Update does not snap the rect or PrevWorldPos after a glide, so the view stays at its
        /// old seat while fading.
        /// </summary>
        public bool    Switching;

        public PlayerViewDesc(GUIPlayerView _View)
        {
            PlayerView = _View;
        }
    }

    #region private fields
    /// <summary>
    /// One entry per registered player; RegisterPlayer ignores a second registration with the same
    /// Info.ID.
    /// </summary>
    private List<PlayerViewDesc> m_Players = new List<PlayerViewDesc>();
    /// <summary>
    /// Indexed in step with m_Chairs: entry i belongs to chair i. Both lists are created only by
    /// Init in non-single sessions and stay null otherwise, which makes UpdateChairsView and the
    /// button fading skip their work.
    /// </summary>
    private List<UINode>         m_ChairsSit;
    private List<UINode>         m_ChairsInv;

    /// <summary>
    /// Seat picked with a sit button; -1 until one is clicked. It is read only by InitIndex, for
    /// the account in non-HD.
    /// </summary>
    private int  m_PickedPLaceIndex    = -1;
    /// <summary>
    /// Starts true so the anchor caches are built on first access. LateUpdate clears it once the
    /// frame stored in m_ViewPointChangedFrame has passed.
    /// </summary>
    private bool m_ViewPointChanged    = true;
    private int  m_ViewPointChangedFrame    = -1;

    private Dictionary<int, Rect> m_PlaceRectsMapLandscape = new Dictionary<int, Rect>();
    private Dictionary<int, Rect> m_PlaceRectsMap          = new Dictionary<int, Rect>();

    private Roulette m_Roulette;
    /// <summary>
    /// A negative value means not computed yet; ChairButtonSize fills it from the invite sprite
    /// width.
    /// </summary>
    private float    m_ChairButtonSizeCache = -1.0f;
    /// <summary>
    /// Spectate flag seen in the previous frame; when it changes, Update reruns seat assignment
    /// through ChairUpdate.
    /// </summary>
    private bool     m_PrevSpectate;
    private bool     m_Inited;

    /// <summary>
    /// One start time shared by all players for the 1.3 s HD glide; it is reset whenever any player
    /// starts a glide.
    /// </summary>
    private float                       m_ModeChangeStartTime;
    /// <summary>
    /// Camera mode seen by Update in the previous frame; it holds the enum's default until the
    /// first frame.
    /// </summary>
    private GUICameraRoulette.ViewModeRoulette m_PrevMode;
    /// <summary>
    /// Parent of every button and player view, so toggling its GameObject hides or shows all of
    /// them together.
    /// </summary>
    private UINode                      m_ViewRoot;
    #endregion

    #region private static

    #endregion

    #region static methods
    /// <summary>
    /// Creates the component under the roulette node and runs Create, which stores the roulette and
    /// subscribes to the camera. The caller must still call Init before Update does anything.
    /// </summary>
    public static GUIPlayersAnimator Instantiate(Roulette _Roulette)
    {
        GUIPlayersAnimator animator = UITools.CreateObject<GUIPlayersAnimator>(_Roulette as UINode, "PlayersAnimator");
        animator.Create(_Roulette);
        return animator;
    }
    #endregion

    #region public methods
    public void Init()
    {
        // Root node with this node's own local rect. All buttons and player views are created
        // under it.
        m_ViewRoot = Create(this, "root", RectInLCS, false);
        m_ViewRoot.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        // Single sessions get no chair buttons, so both button lists stay null.
        if (!m_Roulette.Session.IsSingle)
        {
            m_ChairsSit = new List<UINode>();
            m_ChairsInv = new List<UINode>();

            // 25 % от ширины кнопки чтобы состыковать текст
            float xOffsetRatio = 0.25f;
            // Worked example: a sit sprite 200 wide and 80 high gives xOffset 50 and yOffset -40,
            // and the negative top padding lifts the label text.
            int xOffset = (int)(xOffsetRatio * SitStyle.SpriteSize.width);
            // 50 % от диаметра чтобы состыковать по высоте
            float yOffsetRatio = 0.5f;
            int yOffset = -(int)(yOffsetRatio * SitStyle.SpriteSize.height);

            // Copies of the base styles for the HD labelled buttons. Hover keeps the normal image
            // and only applies a 0.7 grey mask, taking font settings from the label style.
            UIStyle SitStyleWithText = new UIStyle(SitStyle);
            SitStyleWithText.StateHover.ImageName = SitStyleWithText.StateNormal.ImageName;
            SitStyleWithText.StateHover.ColorMask = new Color(0.7f, 0.7f, 0.7f, 1.0f);
            SitStyleWithText.Font = CahirButtonLabelStyle.Font;
            SitStyleWithText.FontColor = CahirButtonLabelStyle.FontColor;
            SitStyleWithText.FontSize = CahirButtonLabelStyle.FontSize;
            SitStyleWithText.FitText = CahirButtonLabelStyle.FitText;
            SitStyleWithText.Padding = new RectOffset(xOffset, xOffset, yOffset, 0);

            UIStyle InviteStyleWithText = new UIStyle(InviteStyle);
            InviteStyleWithText.StateHover.ImageName = InviteStyleWithText.StateNormal.ImageName;
            InviteStyleWithText.StateHover.ColorMask = new Color(0.7f, 0.7f, 0.7f, 1.0f);
            InviteStyleWithText.Font = CahirButtonLabelStyle.Font;
            InviteStyleWithText.FontColor = CahirButtonLabelStyle.FontColor;
            InviteStyleWithText.FontSize = CahirButtonLabelStyle.FontSize;
            InviteStyleWithText.FitText = CahirButtonLabelStyle.FitText;
            InviteStyleWithText.Padding = new RectOffset(xOffset, xOffset, yOffset, 0);

            // One sit button and one invite button per chair, appended in chair order so that list
            // index i always matches chair index i.
            for (int i = 0; i < m_Chairs.Length; i++)
            {
                UIStyle inviteStyle = InviteStyle;
                UIStyle sitStyle    = SitStyle;

                // In HD, CalcRectForPlace returns the projected anchor point as x,y, so the HD
                // branch below subtracts half the sprite size to centre the button on it.
                Rect chairRect     = CalcRectForPlace(i);
                Rect inviteItemRect;
                Rect sitItemRect;

                // In non-HD the fixed button offsets are added to the chair rect; in HD both
                // offsets are zero.
                if (!AppConfig.IS_HD)
                {
                    inviteItemRect = new Rect(chairRect.x + InviteButtonOffset().x, chairRect.y + InviteButtonOffset().y, inviteStyle.SpriteSize.width, inviteStyle.SpriteSize.height);
                    sitItemRect    = new Rect(chairRect.x + SitButtonOffset().x, chairRect.y + SitButtonOffset().y, sitStyle.SpriteSize.width, sitStyle.SpriteSize.height);
                }
                else
                {
                    inviteItemRect = new Rect(chairRect.x + InviteButtonOffset().x - 0.5f * inviteStyle.SpriteSize.width, chairRect.y + InviteButtonOffset().y - 0.5f * inviteStyle.SpriteSize.height, inviteStyle.SpriteSize.width, inviteStyle.SpriteSize.height);
                    sitItemRect    = new Rect(chairRect.x + SitButtonOffset().x - 0.5f * sitStyle.SpriteSize.width, chairRect.y + SitButtonOffset().y - 0.5f * sitStyle.SpriteSize.height, sitStyle.SpriteSize.width, sitStyle.SpriteSize.height);
                }

                int pickedPlace = i;//Need this to create local copy. In C# local scope variable works just like iterator    
                UINode sitButton;
                UINode inviteButton;
                if (AppConfig.IS_HD)
                {
                    // Only HD sit buttons carry a localized label. Each sit button captures its
                    // own pickedPlace, while every invite button opens the same invite dialog.
                    sitButton    = UIButton.Create(m_ViewRoot, "sit_button", sitItemRect, Language.Get("GAME_SIT_BUTTON"), SitStyleWithText, () => SitButtonClicked(pickedPlace), UIButtonHoverModificator.DarkeningEffect);
                    inviteButton = UIButton.Create(m_ViewRoot, "invite_button", inviteItemRect, string.Empty, InviteStyleWithText, InviteToTable, UIButtonHoverModificator.DarkeningEffect);
                }
                else
                {
                    sitButton    = UIButton.Create(m_ViewRoot, "sit_button", sitItemRect, string.Empty, sitStyle, () => SitButtonClicked(pickedPlace), UIButtonHoverModificator.DarkeningEffect);
                    inviteButton = UIButton.Create(m_ViewRoot, "invite_button", inviteItemRect, string.Empty, inviteStyle, InviteToTable, UIButtonHoverModificator.DarkeningEffect);
                }
                m_ChairsSit.Add(sitButton);
                m_ChairsInv.Add(inviteButton);
            }
        }
        // Positions and shows or hides the new buttons before any player view exists.
        UpdateChairsView();
        m_PrevSpectate = m_Roulette.Session.Spectate;

        InitIndex();

        // A single session shows no chairs at all.
        if (m_Roulette.Session.IsSingle)
        {
            foreach (GUIChair chair in m_Chairs)
            {
                chair.Disappear();
            }
        }

        m_Inited = true;
    }

    /// <summary>
    /// Stores the clicked seat before opening the buy-in. InitIndex uses it later, when the account
    /// shows up with PlaceIndex -1.
    /// </summary>
    private void SitButtonClicked(int _PickedPlace)
    {
        m_PickedPLaceIndex = _PickedPlace;
        SitToTable();
    }

    /// <summary>
    /// Adds a view for a player not yet listed. ChairUpdate runs right after the add, so a player
    /// arriving with PlaceIndex -1 gets a seat before that seat's chair is hidden.
    /// </summary>
    public void RegisterPlayer(PlayerRoulette _Player)
    {
        PlayerViewDesc exist = m_Players.Find(_Desc => _Desc.PlayerView.Player != null && _Desc.PlayerView.Player.Info.ID == _Player.Info.ID);
        if (exist != null)
        {
            return;
        }

        PlayerViewDesc desc = new PlayerViewDesc(CreatePlayerView(_Player));
        m_Players.Add(desc);
        ChairUpdate();

        m_Chairs[_Player.PlaceIndex].Disappear();

        // PrevWorldPos and NewWorldPos are both set to the current anchor, so a later Lerp between
        // them stays still until a real mode change sets a new target.
        if (ExtensionUINode.IsNotNULL(desc.PlayerView))
        {
            desc.PrevRect = desc.PlayerView.Rect;
            GetWorldPlayerPos(desc.PlayerView.Player, ref desc.NewWorldPos);
            GetWorldPlayerPos(desc.PlayerView.Player, ref desc.PrevWorldPos);
        }
    }

    /// <summary>
    /// Removes the player's view and shows the chair again. In HD it may move an opponent out of
    /// seat 0, and it then reassigns seats and refreshes the buttons.
    /// </summary>
    public void UnregisterPlayer(PlayerRoulette _Player)
    {
        if (_Player == null)
        {
            return;
        }

        PlayerViewDesc desc = m_Players.Find(_Desc => _Desc.PlayerView.Player != null && _Desc.PlayerView.Player.Info.ID == _Player.Info.ID);
        if (desc == null)
        {
            return;
        }

        m_Players.Remove(desc);
        desc.PlayerView.Remove(false);
        m_Chairs[_Player.PlaceIndex].Appear();

        if (AppConfig.IS_HD)
        {
            // In HD seat 0 is kept for the account, so an opponent left sitting there is moved
            // elsewhere.
            TryToMoveOpponentsFromOwnChair();
        }

        ChairUpdate();
    }

    /// <summary>
    /// Moves a player to _Place, or with the default -1 to GetFreePlaceIndex's choice, swapping
    /// with any occupant. Example: A at 2 moves to 4 where B sits. A's PlaceIndex becomes 4 and B's
    /// becomes 2 at once, both chairs appear, both trays clear, and both views fade out. Each
    /// fade-out callback hides the destination chair, refreshes, fades the view back in and refills
    /// the tray.
    /// </summary>
    public void RebasePlayer(PlayerRoulette _Player, int _Place = -1)
    {
        if (_Player == null || _Player.Leave)
        {
            return;
        }

        // Only a listed player who has not left can be moved.
        PlayerViewDesc descr = m_Players.Find(_Desc => _Desc.PlayerView.Player != null && !_Desc.PlayerView.Player.Leave && _Desc.PlayerView.Player.Info.ID == _Player.Info.ID);
        if (descr == null)
        {
            return;
        }

        int newIndex = -1;
        int prevIndex = _Player.PlaceIndex;
        PlayerRoulette otherP = null;

        // An account prefers seat 0 when it is free; see GetFreePlaceIndex.
        newIndex = _Place == -1 ? GetFreePlaceIndex(_Player.Info.IsAccount) : _Place;
        if (prevIndex != newIndex)
        {
            // Finds whoever else already sits on the target seat, excluding the player being
            // moved.
            PlayerViewDesc otherDesc = m_Players.Find(_Desc => _Desc.PlayerView.Player != null && !_Desc.PlayerView.Player.Leave && _Desc.PlayerView.Player.PlaceIndex == newIndex && _Desc.PlayerView.Player.Info.ID != _Player.Info.ID);
            if (otherDesc != null && otherDesc.PlayerView.Player != null && !otherDesc.PlayerView.Player.Leave)
            {
                otherP = otherDesc.PlayerView.Player as PlayerRoulette;
            }

            // Both chairs are shown while the views fade out; the callbacks hide them again once
            // each view has arrived.
            m_Chairs[prevIndex].Appear();
            m_Chairs[newIndex].Appear();

            // Trays are cleared before PlaceIndex changes, so GetChipTray still resolves each
            // player's old tray.
            DisappearPlayersTray(descr.PlayerView.Player as PlayerRoulette);
            DisappearPlayersTray(otherP);

            // Indices change right away, so IsPlaceFree and Update already see the new seats while
            // the fade runs.
            _Player.PlaceIndex = newIndex;

            if (otherP != null)
            {
                otherP.PlaceIndex = prevIndex;
            }

            descr.Switching = true;
            descr.PlayerView.ForcedFadeOut(false, delegate
            {
                // If the player left during the fade, nothing more happens and Switching stays
                // set.
                if (descr.PlayerView.Player != null && !descr.PlayerView.Player.Leave)
                {
                    descr.Switching = false;
                    m_Chairs[newIndex].Disappear();
                    ChairUpdate();
                    // After the fade-in both world positions are set to the new anchor, so no
                    // glide plays from the old seat.
                    descr.PlayerView.ForcedFadeOut(true, delegate
                    {
                        GetWorldPlayerPos(descr.PlayerView.Player, ref descr.PrevWorldPos);
                        GetWorldPlayerPos(descr.PlayerView.Player, ref descr.NewWorldPos);
                    });
                    AppearPlayersTray(descr.PlayerView.Player as PlayerRoulette);
                }
            });

            // The displaced player goes through the same fade sequence, ending on prevIndex.
            if (otherDesc != null)
            {
                otherDesc.Switching = true;
                otherDesc.PlayerView.ForcedFadeOut(false, delegate
                {
                    if (otherDesc.PlayerView.Player != null && !otherDesc.PlayerView.Player.Leave)
                    {
                        otherDesc.Switching = false;
                        m_Chairs[prevIndex].Disappear();
                        ChairUpdate();
                        otherDesc.PlayerView.ForcedFadeOut(true, delegate
                        {
                            GetWorldPlayerPos(otherDesc.PlayerView.Player, ref otherDesc.PrevWorldPos);
                            GetWorldPlayerPos(otherDesc.PlayerView.Player, ref otherDesc.NewWorldPos);
                        });
                        AppearPlayersTray(otherDesc.PlayerView.Player as PlayerRoulette);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Turns on the winner effect on the first view whose player ID matches.
    /// </summary>
    public void SetWinner(PlayerRoulette _Player) 
    {
        foreach (PlayerViewDesc playerDescr in m_Players)
        {
            if (playerDescr.PlayerView.Player != null && playerDescr.PlayerView.Player.Info.ID == _Player.Info.ID)
            {
                playerDescr.PlayerView.EnableWinnerEffect(null, -1f);
                break;
            }
        }
    }

    /// <summary>
    /// Seats are assigned before the buttons are refreshed, so a seat taken just now no longer
    /// shows sit or invite buttons.
    /// </summary>
    public void ChairUpdate()
    {
        InitIndex();
        UpdateChairsView();
    }

    /// <summary>
    /// Chip stacks are drawn at opponent chairs only; the account, a null player and a player who
    /// left all yield Vector3.zero.
    /// </summary>
    public Vector3 GetPlayerChipStack(PlayerRoulette _Player)
    {
        if (_Player == null || _Player.Leave)
        {
            return Vector3.zero;
        }

        if (_Player.Info.IsAccount)
        {
            return Vector3.zero;
        }

        return m_Chairs[_Player.PlaceIndex].PayPlace.transform.position;
    }

    public bool PlayerAvatarIsVisible(PlayerRoulette _Player)
    {
        if (_Player == null || _Player.Leave)
        {
            return false;
        }

        if (_Player.Info.IsAccount)
        {
            return true; //always show for account
        }

        // Otherwise the chair at the player's seat decides whether the avatar is visible.
        return m_Chairs[_Player.PlaceIndex].ShowPlayer();
    }

    public int GetPlayerIndex(PlayerRoulette _Player)
    {
        if (_Player == null || _Player.Leave)
        {
            return -1;
        }

        return _Player.PlaceIndex;
    }

    /// <summary>
    /// Returns false and leaves _Pos untouched for a missing, departed or out-of-range player.
    /// Update relies on this, since an unchanged NewWorldPos keeps its previous value.
    /// </summary>
    public bool GetWorldPlayerPos(PlayerBase _Player, ref Vector3 _Pos)
    {
        if (_Player == null || _Player.Leave || _Player.PlaceIndex < 0 || _Player.PlaceIndex >= m_Chairs.Length)
        {
            return false;
        }

        _Pos = GetWorldPlace(_Player.PlaceIndex);

        return true;
    }

    /// <summary>
    /// In HD an empty or departed seat resolves to the chair's button anchor; otherwise it resolves
    /// to the avatar anchor transform. Only the upper bound is tested here, while GetWorldPlayerPos
    /// filters negative indices before calling.
    /// </summary>
    public Vector3 GetWorldPlace(int _Index)
    {
        if (_Index >= m_Chairs.Length)
        {
            return Vector3.zero;
        }

        PlayerBase player        = GetPlayerOnThePlaceIndex(_Index);
        bool       showButton    = AppConfig.IS_HD && (player == null || player.Leave);
        Vector3    pos           = !showButton ? OpponentsAvatarPlaces[_Index].position : ChairButtonsPlaces[_Index];
        return pos;
    }

    /// <summary>
    /// Returns the world-space rect of the first valid view whose player ID matches.
    /// </summary>
    public bool GetRectForPlayer(PlayerBase _Player, ref Rect _Rect)
    {
        if (_Player == null || _Player.Leave)
        {
            return false;
        }

        foreach (PlayerViewDesc desc in m_Players)
        {
            if (desc != null &&
                ExtensionUINode.IsNotNULL(desc.PlayerView) &&
                desc.PlayerView.IsValid &&
                desc.PlayerView.Player.Info.ID == _Player.Info.ID)
            {
                _Rect = desc.PlayerView.RectInWCS;
                return true;
            }
        }
        return false;

    }

    /// <summary>
    /// The account always uses the table's own tray whatever its seat; opponents use the tray
    /// stored at their seat index in the active config.
    /// </summary>
    public bool GetChipTray(PlayerRoulette _Player, ref GUIChipTray _Tray)
    {
        if (_Player == null || _Player.Leave)
        {
            return false;
        }

        if (_Player.Info.IsAccount)
        {
            _Tray = m_Roulette.TableConfig.ActiveConfig.OwnChipTray;
            return true;
        }

        if (_Player.PlaceIndex < 0 || _Player.PlaceIndex > m_Chairs.Length - 1)
        {
            Print.LogError(string.Format("Couldn't find tray for player with index: {0}", _Player.PlaceIndex));
            return false;
        }

        _Tray = m_Roulette.TableConfig.ActiveConfig.OpponentsTrays[_Player.PlaceIndex];
        return true;
    }

    /// <summary>
    /// Any exception during the scan, for example from a view whose Player is null, gives null just
    /// as a missing ID does.
    /// </summary>
    public UINode GetGiftView(ulong _PlayerID)
    {
        try
        {
            for (int i = 0; i < m_Players.Count; i++)
            {
                if (_PlayerID == m_Players[i].PlayerView.Player.Info.ID)
                {
                    return m_Players[i].PlayerView.GiftView;
                }
            }
        }
        catch (Exception)
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// Only the first matching view is updated; null entries are skipped.
    /// </summary>
    public void SetDisplayMoneyStartPoint(ulong _PlayerID, double _Amount)
    {
        for (int i = 0; i < m_Players.Count; i++)
        {
            if (m_Players[i] != null && _PlayerID == m_Players[i].PlayerView.Player.Info.ID)
            {
                m_Players[i].PlayerView.SetDisplayMoneyStartPoint(_Amount);
                break;
            }
        }
    }

    public void SetDisplayMoneyMode(ulong _PlayerID, GUIPlayerView.CurrentDisplayMoneyMode _Mode)
    {
        for (int i = 0; i < m_Players.Count; i++)
        {
            if (m_Players[i] != null && _PlayerID == m_Players[i].PlayerView.Player.Info.ID)
            {
                m_Players[i].PlayerView.CurrDisplayMoneyMode = _Mode;
                break;
            }
        }
    }

    /// <summary>
    /// A null, departed or out-of-range player counts as hidden.
    /// </summary>
    public bool PlayerIsHidden(PlayerRoulette _Player)
    {
        if (_Player == null || _Player.Leave ||
            _Player.PlaceIndex < 0 || _Player.PlaceIndex > m_Chairs.Length - 1)
        {
            return true;
        }
        return !m_Chairs[_Player.PlaceIndex].ShowPlayer();
    }

    /// <summary>
    /// Single sessions return early, because they have no button root and Init already hid their
    /// chairs.
    /// </summary>
    public void HideAllPlayersAndCHairs(bool _Hide)
    {
        if (m_Roulette.Session.IsSingle)
        {
            return;
        }

        // Скрыть (только) аватары и кнопки кресел.
        if (ExtensionUINode.IsNotNULL(m_ViewRoot))
        {
            // Вариант через скрытие интерфейса.
            if (_Hide)
            {
                m_ViewRoot.gameObject.SetActive(false);
            }
            else
            {
                m_ViewRoot.gameObject.SetActive(true);
            }
        }

        // Скрытие объектов кресел.
        if (m_Chairs != null)
        {
            foreach (GUIChair chair in m_Chairs)
            {
                if (chair != null)
                {
                    chair.HardHide(_Hide);
                }
            }
        }
    }
    #endregion

    #region unity & UINode
    /// <summary>
    /// Removes the camera handler that Create added.
    /// </summary>
    protected override void DoDestroy()
    {
        base.DoDestroy();
        if (ExtensionUINode.IsNotNULL(m_Roulette))
        {
            m_Roulette.GUICamera.SampleAnimation -= OnViewModeChanged;
        }
    }

    /// <summary>
    /// Clearing only after the stamped frame has passed keeps a flag raised by OnViewModeChanged
    /// alive through the whole next frame, so the cached anchors are rebuilt there. A flag raised
    /// inside Update alone clears in that same frame's LateUpdate.
    /// </summary>
    void LateUpdate()
    {
        m_PlaceRectsMap.Clear();
        m_PlaceRectsMapLandscape.Clear();

        if (m_ViewPointChangedFrame < Time.frameCount && m_ViewPointChanged)
        {
            m_ViewPointChanged = false;
        }
    }

    /// <summary>
    /// Order each frame: react to a Spectate change, refresh the chair buttons, detect a
    /// camera-mode change, place every player view, then fade.
    /// </summary>
    void Update()
    {
        if(!m_Inited)
        {
            return;
        }

        if(ExtensionUINode.IsNotNULL(m_Roulette) && m_Roulette.Session != null && m_PrevSpectate != m_Roulette.Session.Spectate)
        {
            ChairUpdate();
            m_PrevSpectate = m_Roulette.Session.Spectate;
        }

        UpdateChairsView();
        
        bool isFade = false;

        // A mode change always marks the viewpoint as changed, but an HD glide starts only when
        // the previous mode was not Perspective.
        if(m_PrevMode != (GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.Mode)
        {
            if(m_PrevMode != GUICameraRoulette.ViewModeRoulette.Perspective)
            {
                isFade = true;
            }
            m_PrevMode = (GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.Mode;
            m_ViewPointChanged = true;
        }

        foreach (PlayerViewDesc descr in m_Players)
        {
            if (descr == null || descr.PlayerView.Player == null)
            {
                continue;
            }
            if(descr.PlayerView.Player.PlaceIndex >= 0 && descr.PlayerView.Player.PlaceIndex < m_Chairs.Length)
            {
                // Accounts are measured with the landscape view size.
                Rect rc = CalcRectForPlace(descr.PlayerView.Player.PlaceIndex, descr.PlayerView.Player.Info.IsAccount);

                if(AppConfig.IS_HD)
                {
                    // In HD the rect from CalcRectForPlace is anchored at a point, so this centres
                    // it on that point.
                    rc.x -= 0.5f * rc.width;
                    rc.y -= 0.5f * rc.height;

                    // Starts a glide: Scale gets the size change, NewWorldPos gets the new anchor,
                    // and the shared start time is reset.
                    if(isFade && descr.PrevRect.width > 0.0f)
                    {
                        descr.Scale = new Vector2(rc.width, rc.height) - new Vector2(descr.PrevRect.width, descr.PrevRect.height);
                        GetWorldPlayerPos(descr.PlayerView.Player, ref descr.NewWorldPos);
                        m_ModeChangeStartTime = m_Roulette.TimeProvider.time;
                    }

                    // Glide progress over 1.3 s of TimeProvider time; 0.65 s after the start gives
                    // 0.5. At 1.3 s or later it is treated as settled.
                    float lerp = (m_Roulette.TimeProvider.time - m_ModeChangeStartTime) / 1.3f;
                    if(lerp > 1.0f)
                    {
                        // Once settled, the view snaps to the exact rect and scale 1, and the
                        // current target becomes the next glide's starting point, unless a seat
                        // change is fading this view.
                        if(!descr.Switching)
                        {
                            if(ExtensionUINode.IsNotNULL(descr.PlayerView) && !descr.PlayerView.AppearingEffectInProgress)
                            {
                                descr.PlayerView.transform.localScale = Vector3.one;
                            }
                            descr.PrevRect = rc;
                            descr.PlayerView.Rect = rc;

                            // With no target ever recorded, the start point is taken from the
                            // current seat instead.
                            if(descr.NewWorldPos == Vector3.zero)
                            {
                                GetWorldPlayerPos(descr.PlayerView.Player, ref descr.PrevWorldPos);
                            }
                            else
                            {
                                descr.PrevWorldPos = descr.NewWorldPos;
                            }
                        }
                    }
                    else
                    {
                        // Interpolates in table-world space, then projects through the table
                        // camera to the screen and back out through the GUI camera.
                        Vector3 worldPos = Vector3.Lerp(descr.PrevWorldPos, descr.NewWorldPos, lerp);
                        worldPos = UICamera.Camera.ScreenToWorldPoint(m_Roulette.GUICamera.Camera.WorldToScreenPoint(worldPos));
                        // The rect keeps its old size; growth comes from transform scale so it can
                        // be interpolated.
                        rc.width = descr.PrevRect.width;
                        rc.height = descr.PrevRect.height;

                        // Centres the old-size rect on the interpolated point.
                        rc.x = worldPos.x -= 0.5f * rc.width;
                        rc.y = worldPos.y -= 0.5f * rc.height;

                        // Example: PrevRect width 100 and new width 140 give Scale.x 40 and a
                        // ratio of 0.4, so scale is 1.2 at lerp 0.5 and 1.4 at the end. The
                        // settled branch then swaps this for a 140-wide rect at scale 1, so the
                        // visible size does not jump.
                        float scaleKoef = Mathf.Approximately(descr.PrevRect.width, 0.0f) ? 0.0f : descr.Scale.x / descr.PrevRect.width;

                        float scale = 1.0f + scaleKoef * lerp;

                        // Scale is left alone while the view's appearing effect is running.
                        if(ExtensionUINode.IsNotNULL(descr.PlayerView) && !descr.PlayerView.AppearingEffectInProgress)
                        {
                            descr.PlayerView.transform.localScale = new Vector3(scale, scale, 1.0f);
                        }

                        descr.PlayerView.Rect = rc;
                    }
                }
                else
                {
                    descr.PlayerView.Rect = rc;
                }
                // A view that is still appearing stays visible even when its chair would hide it.
                descr.PlayerView.Visibility = descr.PlayerView.AppearingEffectInProgress || m_Chairs[descr.PlayerView.Player.PlaceIndex].ShowPlayer();
            }
        }

        UpdateViewFade();
    }
    #endregion

    #region private methods
    /// <summary>
    /// Subscribing to SampleAnimation marks the viewpoint as changed on each sampled camera
    /// animation step; DoDestroy undoes the subscription.
    /// </summary>
    private void Create(Roulette _Roulette)
    {
        Create(_Roulette.RectInLCS);
        m_Roulette = _Roulette;
        m_Roulette.GUICamera.SampleAnimation += OnViewModeChanged; 
    }

    /// <summary>
    /// Only the account in HD gets the landscape view; every other case gets a left-facing portrait
    /// view.
    /// </summary>
    private GUIPlayerView CreatePlayerView(PlayerRoulette _Player)
    {
        if (!AppConfig.IS_HD || !_Player.Info.IsAccount)
        {
            return GUIPlayerViewPortraitRoulette.Instantiate(m_ViewRoot, new Rect(0f, 0f, PlayerViewRectSize.x, PlayerViewRectSize.y), m_Roulette, _Player, false, PlayerViewOrientation.Left);
        }
        else
        {
            return GUIPlayerViewLandscapeRoulette.Instantiate(m_ViewRoot, new Rect(0f, 0f, GUIPlayerViewLandscape.DEFAULT_WIDTH, GUIPlayerViewLandscape.DEFAULT_HEIGHT), m_Roulette, _Player, true);
        }
    }

    /// <summary>
    /// In HD an empty seat gets a square of ChairButtonSize at the button anchor; any other case
    /// gets the view size at the avatar anchor. The world anchor is projected to the screen by the
    /// table camera and then into GUI space by the UI camera. Non-HD centres the rect horizontally
    /// on the point, while HD leaves x,y at the point for callers to centre.
    /// </summary>
    private Rect CalcRectForPlace(int _Index, bool _Landscape = false)
    {
        float width  = !_Landscape ? PlayerViewRectSize.x : PlayerViewLandscapeRectSize.x;
        float height = !_Landscape ? PlayerViewRectSize.y : PlayerViewLandscapeRectSize.y;
        PlayerBase player        = GetPlayerOnThePlaceIndex(_Index);
        bool       showButton    = AppConfig.IS_HD && (player == null || player.Leave);

        if (showButton)
        {
            width = ChairButtonSize;
            height = ChairButtonSize;
        }

        Vector3    pos           = !showButton ? OpponentsAvatarPlaces[_Index].position : ChairButtonsPlaces[_Index];
        Vector3    upPosWCS      = UICamera.Camera.ScreenToWorldPoint(m_Roulette.GUICamera.Camera.WorldToScreenPoint(pos));
        if (!AppConfig.IS_HD)
        {
            return new Rect(upPosWCS.x - 0.5f * width, upPosWCS.y, width, height);
        }
        
        return new Rect(upPosWCS.x, upPosWCS.y, width, height);
    }

    private void TryToMoveOpponentsFromOwnChair()
    {
        // Opponents are moved off seat 0 only while fewer than 5 players are listed.
        if (m_Players.Count >= 5)
        {
            return;
        }

        PlayerViewDesc descr = m_Players.Find(_Desc => _Desc.PlayerView.Player != null && !_Desc.PlayerView.Player.Leave && _Desc.PlayerView.Player.PlaceIndex == OwnIndex && _Desc.PlayerView.Player.Info.ID != Account.instance.ID);
        if (descr != null)
        {
            // With the default place, GetFreePlaceIndex(false) returns the lowest free seat other
            // than 0, or -1 when every other seat is taken.
            RebasePlayer(descr.PlayerView.Player as PlayerRoulette);
        }
    }

    /// <summary>
    /// Refreshes the visibility and positions of the button pairs. The sit button shows only while
    /// spectating and the invite button only while seated, and both only for free, non-fading
    /// chairs.
    /// </summary>
    private void UpdateChairsView()
    {
        if (m_ChairsSit == null || m_ChairsInv == null)
        {
            return;
        }

        UIStyle inviteStyle = InviteStyle;
        UIStyle sitStyle    = SitStyle;
        int maxIndex        = m_Chairs.Length;
        bool modeChanged    = false;
        for (int i = 0; i < m_Chairs.Length; i++)
        {
            bool isFree = i < maxIndex && !m_Chairs[i].IsFading && IsPlaceFree(i);
            // An occupied chair whose buttons are already hidden needs no work.
            if (!isFree && !m_ChairsSit[i].gameObject.activeSelf && !m_ChairsInv[i].gameObject.activeSelf)
            {
                continue;
            }

            // A chair moving while the camera mode is unchanged triggers at most one
            // OnViewModeChanged per call, so the cached anchors follow the moving chairs.
            if (!modeChanged && m_PrevMode == (GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.Mode && m_Chairs[i].IsMoving)
            {
                modeChanged = true;
                OnViewModeChanged();
            }
            m_ChairsSit[i].gameObject.SetActive(isFree && m_Roulette.Session.Spectate);
            m_ChairsInv[i].gameObject.SetActive(isFree && !m_Roulette.Session.Spectate);

            // Always measured with portrait size; in HD free seats use the button size anyway.
            bool normal = false;
            Rect chairRect = CalcRectForPlace(i, normal);
            Rect inviteItemRect;
            Rect sitItemRect;
            if (!AppConfig.IS_HD)
            {
                inviteItemRect = new Rect(chairRect.x + InviteButtonOffset().x, chairRect.y + InviteButtonOffset().y, inviteStyle.SpriteSize.width, inviteStyle.SpriteSize.height);
                sitItemRect    = new Rect(chairRect.x + SitButtonOffset().x, chairRect.y + SitButtonOffset().y, sitStyle.SpriteSize.width, sitStyle.SpriteSize.height);
            }
            else
            {
                // HD buttons are ChairButtonSize squares centred on the anchor.
                inviteItemRect = new Rect(chairRect.x + InviteButtonOffset().x - 0.5f * ChairButtonSize, chairRect.y + InviteButtonOffset().y - 0.5f * ChairButtonSize, ChairButtonSize, ChairButtonSize);
                sitItemRect    = new Rect(chairRect.x + SitButtonOffset().x - 0.5f * ChairButtonSize, chairRect.y + SitButtonOffset().y - 0.5f * ChairButtonSize, ChairButtonSize, ChairButtonSize);
            }

            m_ChairsSit[i].Offset = new Vector2(sitItemRect.x, sitItemRect.y);
            m_ChairsInv[i].Offset = new Vector2(inviteItemRect.x, inviteItemRect.y);

            // An HD spectator gets a sit button only at seat 0; otherwise the sit visibility set
            // above stands.
            bool hdOpponentsSittingLogic = !AppConfig.IS_HD || !m_Roulette.Session.Spectate || i == OwnIndex;
            if (!hdOpponentsSittingLogic)
            {
                m_ChairsSit[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Fades avatars and free-seat buttons while the camera animates to or from Spin. fadePhase is
    /// 0 when neither end is Spin, 1 when both are, and otherwise the animation phase measured
    /// toward Spin.
    /// </summary>
    private void UpdateViewFade()
    {
        float fadePhase = 0.0f;
        // A null mode is treated as the enum value 0.
        GUICameraRoulette.ViewModeRoulette viewModeFrom = m_Roulette.GUICamera.ViewModeFrom == null ? 0 : (GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.ViewModeFrom;
        GUICameraRoulette.ViewModeRoulette viewModeTo   = m_Roulette.GUICamera.ViewModeTo == null   ? 0 : (GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.ViewModeTo;
        bool isModeAnimation = false;
        if (viewModeTo == GUICameraRoulette.ViewModeRoulette.Spin || viewModeFrom == GUICameraRoulette.ViewModeRoulette.Spin)
        {
            isModeAnimation = true;
            if (viewModeTo == viewModeFrom)
            {
                fadePhase = 1.0f;
            }
            else
            {
                fadePhase = viewModeTo == GUICameraRoulette.ViewModeRoulette.Spin
                            ? m_Roulette.GUICamera.AnimationPhase
                            : (1.0f - m_Roulette.GUICamera.AnimationPhase);
            }
        }

        // alpha = (1 - fadePhase - 0.8) / 0.2. fadePhase 0 gives 1 and 0.1 gives 0.5, and anything
        // from 0.2 upward drops below 0.001 and becomes 0. Everything therefore fades within the
        // first fifth of the way into Spin.
        float alpha = 1.0f - fadePhase;

        float alphaPoint = 0.2f;
        alpha -= 1.0f - alphaPoint;
        alpha /= alphaPoint;

        if (alpha < 0.001f)
        {
            alpha = 0.0f;
        }

        foreach (PlayerViewDesc descr in m_Players)
        {
            // Views ignore input during any animation that involves Spin.
            descr.PlayerView.IgnoreEvents = isModeAnimation;
            if (descr.PlayerView.FadePhase != alpha)
            {
                descr.PlayerView.ManualFade(alpha);
            }
        }

        if (m_ChairsSit != null && m_ChairsInv != null)
        {
            int maxIndex = m_Chairs.Length;
            for (int i = 0; i < m_Chairs.Length; i++)
            {
                // Inactive button pairs are not tinted.
                if (!m_ChairsSit[i].gameObject.activeSelf && !m_ChairsInv[i].gameObject.activeSelf)
                {
                    continue;
                }

                bool isFree = i < maxIndex && !m_Chairs[i].IsFading && IsPlaceFree(i);
                // Only the buttons of free seats get the new alpha; RGB is kept.
                if (isFree && ExtensionUINode.IsNotNULL(m_ChairsInv[i]) && ExtensionUINode.IsNotNULL(m_ChairsSit[i]))
                {
                    m_ChairsInv[i].Color = new Color(m_ChairsInv[i].Color.r, m_ChairsInv[i].Color.g, m_ChairsInv[i].Color.b, alpha);
                    m_ChairsSit[i].Color = new Color(m_ChairsSit[i].Color.r, m_ChairsSit[i].Color.g, m_ChairsSit[i].Color.b, alpha);
                }
            }
        }
    }

    /// <summary>
    /// A seat counts as taken only by a listed player who has not left, so -1 or any unused index
    /// reads as free unless some player holds it.
    /// </summary>
    private bool IsPlaceFree(int _Index)
    {
        foreach (PlayerViewDesc descr in m_Players)
        {
            if (descr.PlayerView.Player != null && descr.PlayerView.Player.PlaceIndex == _Index && !descr.PlayerView.Player.Leave)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Search order: seat 0 for the account if it is free, then the lowest free seat other than 0,
    /// then seat 0 for anyone, else -1. Example with 4 chairs, 1 and 2 taken, and an opponent: the
    /// result is 3; with 1 to 3 taken, it is 0.
    /// </summary>
    private int GetFreePlaceIndex(bool _OwnPlayer)
    {
        if (_OwnPlayer && IsPlaceFree(OwnIndex))
        {
            return OwnIndex;
        }

        for (int i = 0; i < m_Chairs.Length; i++)
        {
            if (i == OwnIndex)
            {
                continue;
            }

            if (IsPlaceFree(i))
            {
                return i;
            }
        }

        if (IsPlaceFree(OwnIndex))
        {
            return OwnIndex;
        }

        return -1;
    }

    private void InitIndex()
    {
        // Chair Index is renumbered to array position first, since SwitchChairPlaces reorders the
        // array and relies on Index matching it.
        for (int i = 0; i < m_Chairs.Length; i++)
        {
            m_Chairs[i].Index = i;
        }

        foreach (PlayerViewDesc descr in m_Players)
        {
            PlayerRoulette pl = descr.PlayerView.Player as PlayerRoulette;
            if (pl != null && !pl.Leave && pl.PlaceIndex == -1)
            {
                // For an account still on -1, IsPlaceFree(-1) is false while no seat was picked,
                // because the account itself holds -1; the code then falls back to
                // GetFreePlaceIndex.
                if (!AppConfig.IS_HD && pl.Info.IsAccount && IsPlaceFree(m_PickedPLaceIndex))
                {
                    pl.PlaceIndex = m_PickedPLaceIndex;
                }
                else
                {
                    pl.PlaceIndex = GetFreePlaceIndex(pl.Info.IsAccount);
                }
            }
        }

        TryToFreeOwnChair();
    }

    private void TryToFreeOwnChair()
    {
        if (!AppConfig.IS_HD)
        {
            SwitchChairPlaces();  // По умолчанию свой аватар не занимает место - свое кресло "прилипает" к последнему оппоненту
        }
    }

    /// <summary>
    /// When the seated account is not on seat 0, its chair is bubbled down one slot per step to
    /// index 0. Each passed opponent, chair and avatar anchor shifts up one, along with the chip
    /// places. Example: account at 2, X at 1, Y at 0 ends with X at 2, Y at 1 and the account at 0.
    /// Every chair then moves to the position its new index had.
    /// </summary>
    private void SwitchChairPlaces()
    {
        PlayerRoulette account = m_Roulette.GetPlayerByID(Account.instance.ID) as PlayerRoulette;
        if (!m_Roulette.Session.Spectate && account != null && account.PlaceIndex != 0)
        {
            int prevIndex       = account.PlaceIndex;
            GUIChair prevChair  = m_Chairs[prevIndex];
            Transform prevPlace = OpponentsAvatarPlaces[prevIndex];
            Vector3[] chairPositions = new Vector3[m_Chairs.Length];
            foreach (GUIChair chair in m_Chairs)
            {
                // Positions are recorded by Index before any swap, which needs Index to match
                // array position as InitIndex ensures.
                chairPositions[chair.Index] = chair.PositionWithoutHide;
            }

            for (int i = prevIndex - 1; i >= 0; i--)
            {
                PlayerRoulette other = GetPlayerOnThePlaceIndex(i);
                GUIChair currChair   = m_Chairs[i];

                if (other != null && !other.Leave)
                {
                    other.PlaceIndex++;
                }

                // Index fields follow the array swap, so the move at the end targets the right
                // position.
                currChair.Index++;
                prevChair.Index--;

                m_Chairs[i]          = prevChair;
                m_Chairs[prevIndex]  = currChair;

                OpponentsAvatarPlaces[prevIndex] = OpponentsAvatarPlaces[i];
                OpponentsAvatarPlaces[i]         = prevPlace;

                m_Roulette.ChipAnimator.SwitchChipsPlaces(prevIndex, i);

                if (other != null)
                {
                    GUIChipTray tray = null;
                    if (GetChipTray(other, ref tray) && tray != null)
                    {
                        // Refreshes the shifted opponent's tray at its new seat.
                        tray.Refresh(other);
                    }
                }

                prevIndex--;
                // After the decrement this is the account chair's new slot, whose opponent tray is
                // emptied.
                m_Roulette.TableConfig.ActiveConfig.OpponentsTrays[prevIndex].Clear();
            }

            account.PlaceIndex = prevIndex;

            foreach (GUIChair chair in m_Chairs)
            {
                chair.MoveToAndKeepHiding(chairPositions[chair.Index]);
            }
        }
    }

    /// <summary>
    /// Returns the first listed player who has not left and sits on _Index, or null.
    /// </summary>
    private PlayerRoulette GetPlayerOnThePlaceIndex(int _Index)
    {
        foreach (PlayerViewDesc descr in m_Players)
        {
            PlayerRoulette pl = descr.PlayerView.Player as PlayerRoulette;
            if (pl != null && !pl.Leave && pl.PlaceIndex == _Index)
            {
                return pl;
            }
        }
        return null;
    }

    /// <summary>
    /// Opens the buy-in dialog; confirming shows a processing indicator and sends a join request
    /// with the amount and the auto-rebuy choice. On success for this table, the session leaves
    /// spectating, bet events are cleared, and the camera goes to Spin during a looping spin round,
    /// otherwise to Perspective. Errors and the last callback dismiss the indicator, and cancelling
    /// the dialog does nothing.
    /// </summary>
    private void SitToTable()
    {
        UIDialogChipsBuyInGame.Instantiate(m_Roulette, m_Roulette.Session.Table, m_Roulette,
        (_Amount, _AutoRebuyEnabled) =>
        {
            UIProcessing.Instantiate();

            m_Roulette.Session.AutoRebuyEnabled = _AutoRebuyEnabled;
            GameClient.instance.Send(new Network.Packets.JoinRouletteTable(m_Roulette.Session.Table.ID, _Amount, _AutoRebuyEnabled,
                                _Table =>
                                {
                                    UIProcessing.DestroyInstance();
                                    // A reply for another table only dismisses the indicator.
                                    if (_Table.ID == m_Roulette.Session.Table.ID)
                                    {
                                        m_Roulette.Session.Table = _Table;
                                        m_Roulette.Session.Spectate = false;
                                        m_Roulette.CleanAllBetEvents();
                                        PlayerManual.StartViewMode = PlayerManual.ViewMode.Perspective;
                                        ActionNs.RouletteRoundSpin round = m_Roulette.CurrRound as ActionNs.RouletteRoundSpin;
                                        if (round != null && round.IsLoopState)
                                        {
                                            m_Roulette.GUICamera.SwitchToView(GUICameraRoulette.ViewModeRoulette.Spin);
                                        }
                                        else
                                        {
                                            m_Roulette.GUICamera.SwitchToView(GUICameraRoulette.ViewModeRoulette.Perspective);
                                        }
                                    }
                                },
                                _Error =>
                                {
                                    UIProcessing.DestroyInstance();
                                    UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_JOINTABLE"), true, UIDialog.BehaviourType.HideIfHidden);
                                    StatisticManager.LogErrorMessage("ERROR_PACKET_JOINTABLE");
                                }, () => UIProcessing.DestroyInstance()));
        },
        () => { return; }, m_Roulette.Session.AutoRebuyEnabled);
    }

    private void InviteToTable()
    {
        UIDialogTableInvite.Instantiate(m_Roulette);
    }

    private Vector2 SitButtonOffset()
    {
        // Non-HD adds fixed pixel terms to the table's configured button offset; HD returns zero
        // so buttons sit centred on their anchor.
        if (!AppConfig.IS_HD)
        {
            return new Vector2((AppConfig.GAMES_ID.Count == 1 ? 94 : 0) + m_Roulette.TableConfig.ActiveConfig.ChairButtonsOffset.x, 25 + m_Roulette.TableConfig.ActiveConfig.ChairButtonsOffset.y);
        }
        else
        {
            return Vector2.zero;
        }
    }

    private Vector2 InviteButtonOffset()
    {
        if (!AppConfig.IS_HD)
        {
            return new Vector2((AppConfig.GAMES_ID.Count == 1 ? 95 : 0) + m_Roulette.TableConfig.ActiveConfig.ChairButtonsOffset.x, 31 + m_Roulette.TableConfig.ActiveConfig.ChairButtonsOffset.y);
        }
        else
        {
            return Vector2.zero;
        }
    }

    private void DisappearPlayersTray(PlayerRoulette _Player)
    {
        GUIChipTray tray = null;
        // GetChipTray rejects null or departed players, so nothing is cleared for them.
        if (GetChipTray(_Player, ref tray) && tray != null)
        {
            tray.Clear();
        }
    }

    private void AppearPlayersTray(PlayerRoulette _Player)
    {
        GUIChipTray tray = null;
        if (GetChipTray(_Player, ref tray) && tray != null)
        {
            tray.Refresh(_Player);
        }
    }
    /// <summary>
    /// Stamping the frame keeps the flag through the next frame; see LateUpdate.
    /// </summary>
    private void OnViewModeChanged()
    {
        m_ViewPointChanged = true;
        m_ViewPointChangedFrame = Time.frameCount;
    }
    #endregion

    #region private properties
    /// <summary>
    /// Read from the active table config on every access, so SwitchChairPlaces reorders that
    /// config's own array.
    /// </summary>
    private GUIChair[] m_Chairs
    {
        get
        {
            return m_Roulette.TableConfig.ActiveConfig.Chairs;
        }
    }

    private Transform[] OpponentsAvatarPlaces
    {
        get
        {
            // Rebuilt from each chair's PlayerPlace on first use and on every access while
            // m_ViewPointChanged is set.
            if (m_OpponentsAvatarPlacesCache == null || m_ViewPointChanged)
            {
                List<Transform> list = new List<Transform>();
                foreach (GUIChair chair in m_Roulette.TableConfig.ActiveConfig.Chairs)
                {
                    list.Add(chair.PlayerPlace);
                }
                m_OpponentsAvatarPlacesCache = list.ToArray();
            }

            return m_OpponentsAvatarPlacesCache;
        }
    }

    private Vector3[] ChairButtonsPlaces
    {
        get
        {
            // Rebuilt from each chair's ButtonsPlace under the same rule as the avatar anchors.
            if (m_ChairButtonsPlacesCache == null || m_ViewPointChanged)
            {
                List<Vector3> list = new List<Vector3>();
                foreach (GUIChair chair in m_Roulette.TableConfig.ActiveConfig.Chairs)
                {
                    list.Add(chair.ButtonsPlace);
                }
                m_ChairButtonsPlacesCache = list.ToArray();
            }
            return m_ChairButtonsPlacesCache;
        }
    }

    private Transform[] m_OpponentsAvatarPlacesCache;
    private Vector3[] m_ChairButtonsPlacesCache;

    /// <summary>
    /// Seat 0 is the account's own seat throughout the seat logic.
    /// </summary>
    private int OwnIndex
    {
        get
        {
            return 0;
        }
    }

    private UIStyle m_InviteStyleCache;

    private UIStyle InviteStyle
    {
        get
        {
            // Looked up once and cached; builds with more than one game id use a different style
            // set.
            if (m_InviteStyleCache == null)
            {
                if(AppConfig.GAMES_ID.Count > 1)
                {
                    m_InviteStyleCache = UIRender.GetStyle("blackjack_opponent_chair_invite");
                }
                else
                {
                    m_InviteStyleCache = AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_chair_invite_hd") : UIRender.GetStyle("game_opponent_chair_invite");
                }
            }
            return m_InviteStyleCache;
        }
    }

    private UIStyle m_SitStyleCache;

    private UIStyle SitStyle
    {
        get
        {
            if (m_SitStyleCache == null)
            {
                if(AppConfig.GAMES_ID.Count > 1)
                {
                    m_SitStyleCache = UIRender.GetStyle("blackjack_opponent_chair_sit");
                }
                else
                {
                    m_SitStyleCache = AppConfig.IS_HD ? UIRender.GetStyle("game_opponent_chair_sit_hd") : UIRender.GetStyle("game_opponent_chair_sit");
                }
            }
            return m_SitStyleCache;
        }
    }

    private float ChairButtonSize
    {
        get
        {
            if (m_ChairButtonSizeCache < 0)
            {
                // The invite sprite width serves as the square size of both HD buttons.
                m_ChairButtonSizeCache = InviteStyle.SpriteSize.width;
            }
            return m_ChairButtonSizeCache;
        }
    }

    private UIStyle CahirButtonLabelStyle
    {
        get
        {
            // Looked up on every access, not cached.
            return UIRender.GetStyle("game_opponent_chair_button_label_hd"); 
        }
    }

    private Vector2 PlayerViewLandscapeRectSize
    {
        get
        {
            return new Vector2(GUIPlayerViewLandscape.DEFAULT_WIDTH, GUIPlayerViewLandscape.DEFAULT_HEIGHT);
        }
    }

    private Vector2 PlayerViewRectSize
    {
        get
        {
            // Portrait default size, except for HD spectators, who get a 100 by 140 rect.
            return !AppConfig.IS_HD
                ? new Vector2(GUIPlayerViewPortrait.DEFAULT_WIDTH, GUIPlayerViewPortrait.DEFAULT_HEIGHT)
                : (!m_Roulette.Session.Spectate
                    ? new Vector2(GUIPlayerViewPortrait.DEFAULT_WIDTH, GUIPlayerViewPortrait.DEFAULT_HEIGHT)
                    : new Vector2(100.0f, 140.0f));
        }
    }
    #endregion

    #region private static properties

    #endregion

    #region public static properties

    #endregion

    #region static propertys editor
    #endregion
}
