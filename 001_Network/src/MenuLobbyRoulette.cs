/*
 * Builds the roulette lobby's top menu bar and keeps its controls in step with a roulette lobby
 * controller. Initialize adds a UILobbyControllerRoulettist component, runs the base
 * initialization, registers this menu with the controller in three roles and then calls
 * PushValues. CreateMenu lays out seven equal slots: two game-mode toggles, three roulette-type
 * toggles, a full-table selector and a back button. Each handler forwards the choice to the
 * controller. UpdateType, UpdateGameType and UpdateCategory create nothing; they restyle existing
 * controls or pass the call on to the buy-in wheel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuLobbyRoulette : MenuLobby, IUIRouletteTableFilter
{
    /// <summary>
    /// Full-table selector built in CreateMenu; it stays null until then, which is why
    /// UpdateGameType checks it before use.
    /// </summary>
    private UIButton m_FullFlag = null;
    /// <summary>
    /// Added in Initialize before base.Initialize runs; the toggle handlers, the Update methods and
    /// CreateWheel all read it.
    /// </summary>
    private UILobbyControllerRoulettist m_LobbyController = null;
    /// <summary>
    /// Assigned by CreateWheel and null before that, so UpdateCategory checks it first.
    /// </summary>
    private UIRouletteBuyInWheel m_BuyInWheel = null;

    public override UILobbyController Controller
    {
        get { return m_LobbyController; }
    }

    /// <summary>
    /// Hands the roulette-specific wheel to the base class as its generic buy-in wheel.
    /// </summary>
    protected override UIBuyInWheelLobby BetsWheel {
        get {
            return m_BuyInWheel;
        }
    }

    /// <summary>
    /// m_Buttons holds both GameMode and RouletteType keys boxed as Enum, so this loop walks every
    /// RouletteType value and touches only the toggles CreateMenu made for it. Example with French
    /// selected and ShowFriends false: French becomes Active with Condition false, while European
    /// and American become Normal with Condition true. With ShowFriends true every Condition is
    /// false, but the selected type still gets Active.
    /// </summary>
    public void UpdateType(RouletteType _RouletteType)
    {
        foreach (var type in Enum.GetValues(typeof (RouletteType)))
        {
            // The boxed value must be cast to Enum to match the dictionary key type; a
            // RouletteType value with no toggle is skipped.
            if (!m_Buttons.ContainsKey((Enum) type))
            {
                continue;
            }

            UIUtils.SetActiveColor(m_Buttons[(Enum) type], !m_LobbyController.ShowFriends);
            m_Buttons[(Enum) type].State = type.Equals(_RouletteType)
                ? UIStyleStateType.Active
                : UIStyleStateType.Normal;
            m_Buttons[(Enum) type].Condition = !type.Equals(_RouletteType) && !m_LobbyController.ShowFriends;
        }
    }

    /// <summary>
    /// Same pattern as UpdateType, with one difference: Active also requires friends to be hidden.
    /// In the friends view no game-mode toggle is highlighted.
    /// </summary>
    public void UpdateGameType(UILobbyController.GameMode _GameType)
    {
        foreach (var type in Enum.GetValues(typeof(UILobbyController.GameMode)))
        {
            if (!m_Buttons.ContainsKey((Enum)type))
            {
                continue;
            }

            UIUtils.SetActiveColor(m_Buttons[(Enum)type], !m_LobbyController.ShowFriends);
            m_Buttons[(Enum)type].State = type.Equals(_GameType) && !m_LobbyController.ShowFriends
                ? UIStyleStateType.Active
                : UIStyleStateType.Normal;
            m_Buttons[(Enum)type].Condition = !type.Equals(_GameType) && !m_LobbyController.ShowFriends;
        }

        if (m_FullFlag.IsNotNULL())
        {
            // The full-table selector is usable only in multiplayer outside the friends view, and
            // its colour follows that same Condition.
            m_FullFlag.Condition = _GameType == UILobbyController.GameMode.MultiPlay && !m_LobbyController.ShowFriends;
            UIUtils.SetActiveColor(m_FullFlag, m_FullFlag.Condition);
        }
    }

    /// <summary>
    /// Passes the category and the instant-change flag straight through to the wheel. If
    /// CreateWheel has not run yet, the call does nothing.
    /// </summary>
    public void UpdateCategory(Int32 _CategoryID, Boolean _Instant)
    {
        if (m_BuyInWheel.IsNotNULL())
        {
            m_BuyInWheel.UpdateCategory(_CategoryID, _Instant);
        }
    }

    /// <summary>
    /// The controller component is attached first, so m_LobbyController is already set for any
    /// override the base calls during Initialize. CreateWheel, for example, passes it to the wheel.
    /// Registration and PushValues come after the base call.
    /// </summary>
    protected override void Initialize(PlayerInfo _SelectedFriend, GameID _GameID)
    {
        // Создадим необходимый контроллер
        m_LobbyController = this.gameObject.AddComponent<UILobbyControllerRoulettist>();

        base.Initialize(_SelectedFriend, _GameID);

        // Указываем фильтры
        m_LobbyController.TableFilters.Add(this);
        // The same instance is registered as a table filter, a table display and a roulette
        // filter, so the controller can reach it in each of those roles.
        m_LobbyController.TableDisplays.Add(this);
        m_LobbyController.RouletteTableFilters.Add(this);

        // Теперь обновим контроллер, чтобы произошла реакция лобби
        m_LobbyController.PushValues();
    }

    /// <summary>
    /// The bar is 82 units high and spans the full camera width. menuRect is that frame minus the
    /// padding of the shadow-frame style, which the resizable frame below adds back.
    /// </summary>
    protected override void CreateMenu()
    {
        base.CreateMenu();
        Rect frameRect = new Rect(0, 0, UICamera.width, 82);
        UIStyle menuStyle = UIRender.GetStyle("button_frame_shadow");
        Rect menuRect = menuStyle.Padding.Remove(frameRect);

        // Создадим панельку - разделитель
        UIImage.Create( this, "background"        , menuRect, UIRender.GetStyle("lobby_panel_spot"));

        UIImage.Create(this, "tile", menuRect,
                               UIRender.GetStyle("button_tile_2"));
        
        // Кол-во кнопок
        Int32 buttonCount = 7;
        // The seven slots share the width after six gaps of superSpace. Example: a 1000-wide
        // menuRect gives (1000 − 6·4) / 7 ≈ 139.4 per slot, and calcPosX advances by about 143.4
        // per slot.
        Single superSpace = 4;

        // Указатель на позицию по горизонтали
        Single calcPosX = 0f;

        // Размер кнопочки
        Single buttonSize = ((menuRect.width - (buttonCount - 1) * superSpace)) / buttonCount;

        // Holds the x position of a separator after each slot except the back button, six in all.
        // They are drawn at the end, over the toggles. Each toggle rect is shifted left and
        // widened by a few units so it reaches into the neighbouring gaps.
        List<Single> separatorPositions = new List<Single>();

        // Panel
        UINode panelNode = UINode.Create(this, "menu_panel_group", menuRect, false);

        // Кнопки:
        UIStyle buttonLabelStyle = UIRender.GetStyle("lobby_menu_panel_label");

        // Кнопка: мультиплеер
        separatorPositions.Add(calcPosX + buttonSize + 2);
        // The key must be GameMode.MultiPlay so that UpdateGameType finds this toggle. The handler
        // ignores the toggle value and always requests multiplayer.
        m_Buttons[UILobbyController.GameMode.MultiPlay] = UIToggle.Create(
            panelNode, "btn_multiplayer", new Rect(calcPosX, 0, buttonSize + 3, menuRect.height), true, string.Empty, true,
            UIRender.GetStyle("lobby_menu_panel_active_spot_left"), _Value =>
                                                                        {                                                                        
                                                                            m_LobbyController.UpdateGameMode(UILobbyController.GameMode.MultiPlay);
                                                                        }, UIButtonHoverModificator.AppearingEffect);

        // The label is parented to the toggle and fills the toggle's local rect.
        UIText.Create(m_Buttons[UILobbyController.GameMode.MultiPlay], "label_multiplayer",
            m_Buttons[UILobbyController.GameMode.MultiPlay].RectInLCS, Language.Get("LOBBY_MULTI_PLAY"), buttonLabelStyle);

        // Moves to the next slot: one slot width plus one gap.
        calcPosX += (buttonSize + superSpace);

        // Кнопка: одиночная игра
        separatorPositions.Add(calcPosX + buttonSize);
        m_Buttons[UILobbyController.GameMode.SinglePlay] = UIToggle.Create(
            panelNode, "btn_singlplayer", new Rect(calcPosX - 1, 0, buttonSize + 2, menuRect.height), true, string.Empty, true,
            UIRender.GetStyle("lobby_menu_panel_active_spot"), _Value =>
                                                                        {
                                                                            m_LobbyController.UpdateGameMode(UILobbyController.GameMode.SinglePlay);
                                                                        }, UIButtonHoverModificator.AppearingEffect);

        UIText.Create(m_Buttons[UILobbyController.GameMode.SinglePlay], "label_singleplayer",
            m_Buttons[UILobbyController.GameMode.SinglePlay].RectInLCS, Language.Get("LOBBY_SINGLE_PLAY"), buttonLabelStyle);

        calcPosX += (buttonSize + superSpace);

        // Кнопка: европейская рулетка
        separatorPositions.Add(calcPosX + buttonSize);
        // The roulette-type toggles are keyed by RouletteType so that UpdateType can restyle them.
        // Each one tells the controller its own type.
        m_Buttons[RouletteType.European] = UIToggle.Create(
            panelNode, "btn_european", new Rect(calcPosX - 3, 0, buttonSize + 4, menuRect.height), true, string.Empty, true,
            UIRender.GetStyle("lobby_menu_panel_active_spot"), _Value =>
                                                                        {
                                                                            m_LobbyController.UpdateType(RouletteType.European);
                                                                        }, UIButtonHoverModificator.AppearingEffect);

        UIText.Create(m_Buttons[RouletteType.European], "label_european",
            m_Buttons[RouletteType.European].RectInLCS, ExtensionRouletteType.ToLocalizedName(RouletteType.European), buttonLabelStyle);

        calcPosX += (buttonSize + superSpace);

        // Кнопка : французская рулетка
        separatorPositions.Add(calcPosX + buttonSize);
        m_Buttons[RouletteType.French] = UIToggle.Create(
            panelNode, "btn_french", new Rect(calcPosX - 2, 0, buttonSize + 4, menuRect.height), true, string.Empty, true,
            UIRender.GetStyle("lobby_menu_panel_active_spot"), _Value =>
            {
                m_LobbyController.UpdateType(RouletteType.French);
            }, UIButtonHoverModificator.AppearingEffect);

        UIText.Create(m_Buttons[RouletteType.French], "label_french",
            m_Buttons[RouletteType.French].RectInLCS, ExtensionRouletteType.ToLocalizedName(RouletteType.French), buttonLabelStyle);

        calcPosX += (buttonSize + superSpace);

        // Кнопка: американская рулетка
        separatorPositions.Add(calcPosX + buttonSize);
        m_Buttons[RouletteType.American] = UIToggle.Create(
            panelNode, "btn_american", new Rect(calcPosX - 3, 0, buttonSize + 2,menuRect.height), true, string.Empty, true,
            UIRender.GetStyle("lobby_menu_panel_active_spot"), _Value =>
            {
                m_LobbyController.UpdateType(RouletteType.American);
            }, UIButtonHoverModificator.AppearingEffect);

        UIText.Create(m_Buttons[RouletteType.American], "label_french",
                                m_Buttons[RouletteType.American].RectInLCS, ExtensionRouletteType.ToLocalizedName(RouletteType.American), buttonLabelStyle);

        calcPosX += (buttonSize + superSpace);

        //Кнопочка заполнения стола
        separatorPositions.Add(calcPosX + buttonSize);
        // The starting option index is 1 (show) when the account shows full roulette tables,
        // otherwise 0 (hide). This matches the order of the option list. The selected value goes
        // to UpdateTableFullFlag.
        m_FullFlag = UISelectButtonHover.Create(panelNode, "select_button",
                                       new Rect(calcPosX  - 2, 0, buttonSize + 2, menuRect.height),
                                       Language.Get("LOBBY_FULL_TABLE_MODE"),
                                       new List<string>()
                                       {
                                           Language.Get("LOBBY_FULL_TABLE_HIDE"),
                                           Language.Get("LOBBY_FULL_TABLE_SHOW"),
                                       },
                                       Account.instance.GetShowFullTables(GameID.ROULETTE) ? 1 : 0,
                                       UIRender.GetStyle("lobby_menu_select_button"), _Value => {
                                           m_LobbyController.UpdateTableFullFlag(_Value);
                                       }, UIButtonHoverModificator.AppearingEffect);

        calcPosX += (buttonSize + superSpace);

        //Кнопка "назад"
        UIButton.Create(panelNode, "menu_panel_back_button", new Rect(calcPosX, 0, buttonSize, menuRect.height), Language.Get("GENERAL_BACK"),
            buttonLabelStyle, MenuMain.Instantiate, UIButtonHoverModificator.AppearingEffect);

        // Устанавливаем разрезы
        foreach (Single posSeparator in separatorPositions)
        {
            // Each separator is superSpace wide and starts at a recorded position, covering the
            // gap after a slot.
            UIUtils.CreateVertBorderSeparator(panelNode, new Rect(posSeparator, 0, superSpace, menuRect.height));
        }

        // Подвижные границы
        UIResizableNode.Create(this, "ResizableNode", menuRect, _Node => {
            // The frame is built inside the node's callback from the node's current local rect,
            // with the style padding added back around it.
            UIFrame.Create(
                _Node, "frame",  menuStyle.AddPaddingToRect(_Node.RectInLCS), menuStyle);
        });
    }

    /// <summary>
    /// The wheel sits at a fixed offset of (55, 5) with a fixed height of 145 and the parent's full
    /// width. It gets the controller and the HD flag.
    /// </summary>
    protected override void CreateWheel(UINode _ParentNode)
    {
        // Выбираем позицию для сразмещения колеса бай-инов
        Rect wheelPos = new Rect(55, 5, _ParentNode.RectInLCS.width, 145);

        // отображаем колесо бай-инов
        m_BuyInWheel = UIRouletteBuyInWheel.Create(_ParentNode, "lobby_wheel", wheelPos, m_LobbyController, AppConfig.IS_HD);
    }

    protected override void ChangeCategoryType(bool _IsProCategory)
    {
        // В рулетке такой таб не нужен
    }
}
