/*
 * Profile tab that shows the account's cups in a horizontally draggable row, with a footer line of
 * text and an optional tournaments button. CreateContent shows a loader and sends GetCups; a reply
 * goes to CreateCups, while either failure callback shows CreateEmpty. The request is repeated on
 * every enable once the frame exists, and on each CupManager OnCupsUpdate. Update rebuilds the
 * footer whenever tournament availability changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIProfileCups : UINode
{
    /// <summary>
    /// Height reserved at the bottom for the footer; the inner frame leaves this strip out.
    /// </summary>
    private const float BOTTOM_OFFSET = 70f;
    private const float SEPARATOR_WIDTH = 28f;
    private const float SEPARATOR_OFFSET = 42f;

    private UINode m_InnerNode;
    private bool m_HasTournament;
    private UINode m_TournamentText;
    private UINode m_TournamentButton;

    public static UIProfileCups Create(UINode _Group, string _ID, Rect _Rect)
    {
        var _Node = UITools.CreateObject<UIProfileCups>(_Group, _ID);
        _Node.Create(_Rect);
        return _Node;
    }

    private UIStyle EmptyCupStyle { get { return UIRender.GetStyle("profile_empty_cups"); } }
    /// <summary>
    /// True when either a current or a next weekly tournament exists.
    /// </summary>
    private bool HasTournament { get { return TournamentManager.instance.CurrentWeeklyTournament != null || TournamentManager.instance.NextWeeklyTournament != null; } }

    protected override void DoEnable()
    {
        base.DoEnable();

        CupManager.instance.OnCupsUpdate += OnCupsUpdate;
        CupManager.instance.Read();
        if (m_InnerNode.IsNotNULL())
        {
            CreateContent();
        }
    }

    protected override void DoDisable()
    {
        base.DoDisable();

        CupManager.instance.OnCupsUpdate -= OnCupsUpdate;
    }

    /// <summary>
    /// The cups frame covers the rect minus the bottom 70 px, and the footer fills that strip.
    /// </summary>
    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        UIUtils.CreateInnerFrame(this, new RectOffset(0, 0, 0, (int)BOTTOM_OFFSET).Remove(RectInLCS),
            (_FrameRect) =>
        {
            m_InnerNode = UINode.Create(this, "inner_node", _FrameRect, false);

            CreateContent();
        });

        CreateTournamentBlock();
    }

    private void Update()
    {
        // Skips until the footer exists, then rebuilds it only when the cached flag no longer
        // matches.
        if (m_TournamentText.IsNULL())
        {
            return;
        }

        if (m_HasTournament != HasTournament)
        {
            CreateTournamentBlock();
        }
    }

    /// <summary>
    /// The reply paths call RemoveAllNodes, so the loader is replaced by cups or by the empty view.
    /// </summary>
    private void CreateContent()
    {
        if (m_InnerNode.IsNULL())
        {
            return;
        }
        m_InnerNode.RemoveAllNodes();

        UILoader.Create(m_InnerNode, "loader", m_InnerNode.RectInLCS);

        GameClient.instance.Send(new Network.Packets.GetCups(Account.instance.ID,
			_Cups => CreateCups(_Cups),
			_Error => {
                CreateEmpty();
            },
			() => {
                CreateEmpty();
            }
			));
    }

    /// <summary>
    /// True if at least one key is a cup CupManager knows; an empty dictionary gives false.
    /// </summary>
    private bool HasCups(Dictionary<int, int> _Cups)
    {
        foreach (var _Cup in _Cups.Keys)
        {
            if (CupManager.instance.GetCupInfo(_Cup) != null)
            {
                return true;
            }
        }

        return false;
    }

    private void CreateCups(Dictionary<int, int> _Cups)
    {
        if (m_InnerNode.IsNULL())
        {
            return;
        }

        m_InnerNode.RemoveAllNodes();

        if (!HasCups(_Cups))
        {
            CreateEmpty();
            return;
        }

        // Inner width 900 in a 1000-wide node gives 4 slots per row. For 6 cups there are 4
        // separators and half a slot extra, so each cup is (900-112)/4.5 ≈ 175 and the next cup
        // peeks in. For 2 cups there are 3 separators, giving (900-84)/4 = 204. The count includes
        // keys CupManager does not know.
        var _CupsCount = _Cups.Count;
        var _CupsInRow = RectInLCS.width < 960f ? 3 : 4;
        var _SeparatorsCount = _CupsCount > _CupsInRow ? _CupsInRow : _CupsInRow - 1;
        var _Position = 0.0f;
        var _CupHalfsNum = _CupsCount > _CupsInRow ? 0.5f : 0f;

        var _CupWidth = (m_InnerNode.RectInLCS.width - (SEPARATOR_WIDTH * _SeparatorsCount)) / (_CupsInRow + _CupHalfsNum);
        // Size passed to UICup: 56 more than the slot, capped at 256.
        var _TrueCupWidth = Mathf.Min(_CupWidth + 56, 256f);

        var _CurrentCupsCount = 0;
        // At least one row of slots is always drawn; missing ones become placeholders.
        var _ShowCupsCount = Mathf.Max(_CupsCount, _CupsInRow);

        var _Draggable = UIDraggable.Create(m_InnerNode, "cups", m_InnerNode.RectInLCS, new Vector2(1, 0), false);
        _Draggable.EnableAttribute(UIAttributeClipping.ID, true);

        foreach (var _CupData in _Cups)
        {
            var _Cup = CupManager.instance.GetCupInfo(_CupData.Key);

            if (_Cup == null)
            {
                continue;
            }

            var _CupGlowStyle = UIRender.GetStyle("profile_cup_glow");
            var _GlowBgSpriteSize = _CupGlowStyle.SpriteSize;
            // The glow height keeps the sprite's aspect ratio at the slot width.
            UIImage.Create(_Draggable.Movable, "glow", new Rect(_Position, 0f, _CupWidth, _GlowBgSpriteSize.height * _CupWidth / _GlowBgSpriteSize.width), _CupGlowStyle);

            var _Size = m_InnerNode.RectInLCS;

            var _UICup = UICup.Create(_Draggable.Movable, "cup",
                                     new Rect(_Position, 0f, _CupWidth, _Size.height - 20f),
                                     _Cup, _CupData.Value, _TrueCupWidth, _Description: new UICup.CupDescription { CupBottomOffset = 20f, PedestalHeight = 80f, PedestalShadowHeight = 55f, MinPedestalWidth = 140f, BadgeHeight = 40f, BadgeOffset = new Vector2(8f, SEPARATOR_WIDTH) });

            if (CupManager.instance.IsNewCup(_CupData.Key, _CupData.Value))
            {
                // The flag sits at -19 on later cups and at -5 on the first.
                UILabel.Create(_UICup, "new_cup_flag", new Rect(_CurrentCupsCount > 0 ? -19f : -5f, SEPARATOR_OFFSET, 95f, 59f),
                    Language.Get("NEW_CUP").ToUpperInvariant(), UIRender.GetStyle("new_cup_flag"));
            }

            _Position += _CupWidth;
            _CurrentCupsCount++;

            // A separator follows every slot except the last shown one.
            if (_CurrentCupsCount < _ShowCupsCount)
            {
                CreateSeparator(_Draggable.Movable, _Position);
                _Position += SEPARATOR_WIDTH;
            }
        }

        // Placeholders are 100x100 icons at 0.2 alpha, centred in their slot.
        while (_CurrentCupsCount < _ShowCupsCount)
        {
            UIImage.Create(_Draggable.Movable, "empty_cup",
                           new Rect(_Position + (_CupWidth - 100) / 2,
                                    (m_InnerNode.RectInLCS.height - 100) / 2,
                                    100, 100),
                           EmptyCupStyle).Alpha = 0.2f;
            _Position += _CupWidth;
            _CurrentCupsCount++;

            if (_CurrentCupsCount < _ShowCupsCount)
            {
                CreateSeparator(_Draggable.Movable, _Position);
                _Position += SEPARATOR_WIDTH;
            }
        }

        // Dragging is locked when the whole row fits in the node's width.
        if (_Position < RectInLCS.width)
        {
            _Draggable.Lock = true;
        }

        _Draggable.Movable.ApplyBoundChildRectToSelf();
    }

    private void CreateSeparator(UINode _Parent, float _Position)
    {
        // Starts 42 px down and is 84 px shorter than the frame, leaving 42 px at the top and the
        // bottom.
        UIImage.Create(_Parent, "separator", new Rect(_Position, SEPARATOR_OFFSET, SEPARATOR_WIDTH, m_InnerNode.RectInLCS.height - 84),
                       UIRender.GetStyle("profile_cup_separator"));
    }

    private void CreateEmpty()
    {
        if (m_InnerNode.IsNULL())
        {
            return;
        }

        m_InnerNode.RemoveAllNodes();

        const float cupWidth = 105;
        const float cupHeight = 110;

        // The icon is centred with 25 px extra below it for the caption, which sits 5 px under the
        // icon.
        var _CupPlace = new Rect((m_InnerNode.RectInLCS.width - cupWidth) / 2, (m_InnerNode.RectInLCS.height - (cupHeight + 25)) / 2, cupWidth, cupHeight);

        UIImage.Create(m_InnerNode, "empty_cup", _CupPlace, EmptyCupStyle);
        var _TextStyle = UIRender.GetStyle("profile_empty_cups_text");
        UIText.Create(m_InnerNode, "no_cups_text", new Rect(0, _CupPlace.yMax + 5,
		                                                    m_InnerNode.RectInLCS.width, _TextStyle.CalcLineHeight()), Language.Get("NO_CUPS").ToUpperInvariant(), _TextStyle);
    }

    /// <summary>
    /// Caches the flag that Update compares, then removes the old parts and rebuilds them. The
    /// button is 250x55, 23 px from the right edge, and the text loses 313 px of width when the
    /// button is present.
    /// </summary>
    private void CreateTournamentBlock()
    {
        m_HasTournament = HasTournament;

        if (m_TournamentText.IsNotNULL())
        {
            m_TournamentText.Remove();
        }

        if (m_TournamentButton.IsNotNULL())
        {
            m_TournamentButton.Remove();
        }

        if (HasTournament)
        {
            m_TournamentButton = UIButton.Create(this, "open_tournaments",
                                    new Rect(RectInLCS.width - 273, RectInLCS.height - BOTTOM_OFFSET + 10, 250, 55),
                                    true,
                                    false,
                                    false,
                                    Language.Get("TOURNAMENTS_BUTTON").ToUpperInvariant(),
                                    ExtensionButtonType.ToStyle(UIContentButton.ButtonType.PositiveRadial),
                                    () =>
            {
                StatisticManager.LogTournamentListOpen("profile_cups");
                MenuTournaments.InstantiateMenuOrDialog();
            },
                                    UIButtonHoverModificator.DarkeningEffect);
        }

        m_TournamentText = UIText.Create(this, "tournament_text",
                                new Rect(20, RectInLCS.height - BOTTOM_OFFSET, HasTournament ? RectInLCS.width - 313 : RectInLCS.width - 40, BOTTOM_OFFSET),
                                Language.Get("GO_FOR_CUPS"),
                                UIRender.GetStyle(HasTournament ? "profile_go_for_cups" : "profile_go_for_cups_no_tournaments")
        );
    }

    /// <summary>
    /// Requests the cups again, then calls Read on CupManager.
    /// </summary>
    private void OnCupsUpdate()
    {
        CreateContent();
        CupManager.instance.Read();
    }
}
