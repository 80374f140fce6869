/*
 * Draws one roulette table card in the lobby and keeps it in step with its TableInfo. The static
 * Create assigns TableInfo and then builds the fixed parts: the HD-adjusted table image, the
 * American and European layouts, five placeholder avatars and a tap area over the whole card. Real
 * avatars with nicknames, and the view, play and check buttons, are created lazily the first time
 * UpdateView runs while the card is Enabled. Setting TableInfo and calling EnableCtrls both end in
 * UpdateView. Every frame, Update scales the nodes in m_ScaleList by m_Phase and re-checks whether
 * play or check is visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс, который отвечает за отображениео стола рулетки
/// </summary>
internal class UIRouletteTableView : UIBaseTableView
{
    /// <summary>
    /// The French table has no node of its own. The base image under both nodes uses the French
    /// style, so a French table shows when both nodes are hidden.
    /// </summary>
    private UINode m_American = null;      // Нода, отображающая американский стол
    private UINode m_European = null;      // Нода, отображающая европейский стол

    /// <summary>
    /// The three button nodes are created once, in CreateButtons. Play and check share one rect and
    /// are shown alternately according to TableInfo.Available.
    /// </summary>
    private UINode m_ViewButton = null;
    private UINode m_PlayButton = null;
    private UINode m_CheckButton = null;

    /// <summary>
    /// Guard that keeps CreateButtons to a single run. UpdateView reads the button nodes only after
    /// this flag is set.
    /// </summary>
    private bool m_ButtonsCreated = false;

    /// <summary>
    /// Nodes scaled by m_Phase for the grow-in effect: the five seat nodes from CreateRealAvatars
    /// and the three button nodes.
    /// </summary>
    private List<UINode>        m_ScaleList = new List<UINode>();
    /// <summary>
    /// Placeholder images shown while the card is disabled, one per seat.
    /// </summary>
    private List<UIImage>       m_Avatars = new List<UIImage>();
    /// <summary>
    /// Nicknames and avatars are filled together in CreateRealAvatars, so index i of each list
    /// refers to the same seat. UpdateView indexes both with the m_Avatars count, which relies on
    /// all three lists holding five entries.
    /// </summary>
    private List<UIPlayerNick> m_PlayerNicks = new List<UIPlayerNick>();
    private List<UIPlayerAvatar> m_PlayerAvatars = new List<UIPlayerAvatar>();
    /// <summary>
    /// Guard that keeps CreateRealAvatars to a single run. UpdateView touches the nickname and
    /// avatar lists only after it is set.
    /// </summary>
    private bool m_RealAvatarsCreated = false;

    #region Свойства
    /// <summary>
    /// Информация о столе
    /// </summary>
    public override TableInfo TableInfo
    {
        get
        {
            return base.TableInfo;
        }
        // Every assignment refreshes the card. The static Create assigns before the child nodes
        // exist, which is why UpdateView null-checks m_American and m_European.
        set
        {
            base.TableInfo = value;
            UpdateView();
        }
    }
    #endregion

    #region Статические методы
    /// <summary>
    /// Создать рулеточный стол
    /// </summary>
    /// <param name="_Group">нода на которой будет создан стол</param>
    /// <param name="_ID">идентификатор</param>
    /// <param name="_MaxTableWidth">максимальная разрешённая ширина стола (для адаптации)</param>
    /// <param name="_MaxTableHeight">максимальна разрешённая высота стола (для адаптации)</param>
    /// <param name="_Settings">настройки отображения лобби</param>
    /// <param name="_List">держатель, который будет содержать идентификатор и уметь его менять по нажатию кнопок</param>
    /// <param name="_Controller">контроллер лобби</param>
    /// <param name="_TableInfo">информация о рулеточном столе</param>
    public static UIRouletteTableView Create(UINode _Group, string _ID, float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller, TableInfo _TableInfo)
    {
        // Создаём контрол
        UIRouletteTableView table = UITools.CreateObject<UIRouletteTableView>(_Group, _ID);

        // Устанавливаем наш рулеточный стол
        table.TableInfo = _TableInfo;

        // Рулеточный стол пришел, надо отобразить
        table.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        return table;
    }
    #endregion

    /// <summary>
    /// Обновление
    /// </summary>
    private void Update() {
        // Runs each frame and drives the phase animation and the play/check visibility.
        UpdateAnimations();
    }

    #region Методы

    /// <summary>
    /// Выберем стол для отображения
    /// </summary>
    /// <param name="_Enable">нужно ли отображать стол</param>
    /// <param name="_Phase">хард заглушка</param>
    public override void EnableCtrls(bool _Enable, float _Phase = 0.01f)
    {
        // After the base call, the current m_Phase is applied to every scaled node at once. The
        // card shows the right size immediately instead of waiting for the next Update.
        base.EnableCtrls(_Enable, _Phase);

        foreach(UINode Node in m_ScaleList)
        {
            Node.transform.localScale = new Vector3(m_Phase, m_Phase, 1f);
        }

        UpdateView();
    }

    /// <summary>
    /// Создать рулеточный стол
    /// </summary>
    /// <param name="_MaxTableWidth">максимальная разрешённая ширина стола (для адаптации)</param>
    /// <param name="_MaxTableHeight">максимальна разрешённая высота стола (для адаптации)</param>
    /// <param name="_Settings">настройки отображения лобби</param>
    /// <param name="_List">держатель, который будет содержать идентификатор и уметь его менять по нажатию кнопок</param>
    /// <param name="_Controller">контроллер лобби</param>
    protected override void Create(float _MaxTableWidth, float _MaxTableHeight, UILobbyController.UISettings _Settings, UIDraggable _List, UILobbyController _Controller)
    {
        // The table rect is derived after the base call from RectInLCS and Scale. In HD it is
        // shifted by (−24, 10)·Scale and enlarged by 10%. Example: RectInLCS (0, 0, 400, 420) at
        // Scale 1 gives (−24, 10, 440, 462).
        base.Create(_MaxTableWidth, _MaxTableHeight, _Settings, _List, _Controller);

        // Немного подкрутим интерфейс под HD
        var range   = (AppConfig.IS_HD) ? 1.1f : 1f;
        var offset  = (AppConfig.IS_HD) ? new Vector2(-24f, 10f) : Vector2.zero;

        var rect = new Rect(RectInLCS.x + offset.x * Scale,
                            RectInLCS.y + offset.y * Scale,
                            RectInLCS.width * range, RectInLCS.height * range);

        // Отображаем шаблон стола
        UIImage.Create(Origin, "lobby_roulette_table", rect, AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_french_hd") : UIRender.GetStyle("lobby_table_french"));

        // Распологающий шаблон для американского стола рулетки
        m_American = UINode.Create(Origin, "american", rect, false);

		// The American layout has its own grid and wheel images on top of the base table image.
		UIImage.Create(m_American, "lobby_roulette_table_grid", m_American.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_american_hd") : UIRender.GetStyle("lobby_table_american"));

        // Колесо рулетки
		UIImage.Create(m_American, "lobby_roulette_table_wheel", m_American.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_american_wheel_hd") : UIRender.GetStyle("lobby_table_american_wheel"));

        // Распологающий шаблон для европейского стола рулетки
        m_European = UINode.Create(Origin, "european", rect, false);

		UIImage.Create(m_European, "lobby_roulette_table_grid", m_European.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_table_euro_hd") : UIRender.GetStyle("lobby_table_euro"));

        // нужно создавать заглушки игроков, чтобы это не было похоже на ошибку
        CreateDefaultAvatars();

        // An invisible button covering the card's whole Origin rect, so a tap anywhere on the card
        // calls TapToTable.
        UIButton.Create(Origin, "lobby_roulette_table_button", Origin.RectInLCS, string.Empty, UIStyle.none, TapToTable);
    }

    /// <summary>
    /// Обновляем отображение ноды
    /// </summary>
    private void UpdateView()
    {
        // Only RouletteTableInfo is handled; any other TableInfo leaves the view unchanged.
        RouletteTableInfo info = TableInfo as RouletteTableInfo;
        if (info == null)
            return;

        if (m_American.IsNotNULL())
            m_American.gameObject.SetActive(info.Type == RouletteType.American);

        if (m_European.IsNotNULL())
            m_European.gameObject.SetActive(info.Type == RouletteType.European);

        // Placeholders show only while disabled, one per occupied seat. Example: three players on
        // a disabled card shows placeholders 0 to 2 and hides 3 and 4. Players beyond five are
        // never shown.
        for (int i = 0; i < m_Avatars.Count; i++ )
        {
            m_Avatars[i].gameObject.SetActive(!Enabled && i < info.Players.Length);
        }

        // The first refresh while Enabled builds the real avatars; later calls return at once.
        if(Enabled)
            CreateRealAvatars();

        if(m_RealAvatarsCreated)
        {
            // On an enabled card, seat i shows the i-th player's nickname and avatar when that
            // player exists. Empty seats are hidden, and their Player values are left as they
            // were.
            for (int i = 0; i < m_Avatars.Count; i++ )
            {
                var isActive = Enabled && i < info.Players.Length;
                m_PlayerNicks[i].gameObject.SetActive(isActive);
                m_PlayerAvatars[i].gameObject.SetActive(isActive);

                if (isActive)
                {
                    m_PlayerNicks[i].Player = info.Players[i];
                    m_PlayerAvatars[i].Player = info.Players[i];
                }
            }
        }

        if(Enabled)
           CreateButtons();

        // Кнопки наблюдения и игры
        if (m_ButtonsCreated)
        {
            var hasFriends = AppConfig.GAMES_ID.Contains(GameID.ROULETTE);
            // The view button needs Enabled. It also needs one of: roulette missing from GAMES_ID,
            // the friends view shown, or multiplayer mode. Play and check appear only when
            // roulette is in GAMES_ID, and exactly one of them shows depending on Available.
            m_ViewButton.gameObject.SetActive(Enabled && (!hasFriends || Settings.ShowFriends || Account.instance.ToggleMultiPlay == UILobbyController.GameMode.MultiPlay));
            var isPlayButtonsEnabled = Enabled && hasFriends;
            m_PlayButton.gameObject.SetActive(isPlayButtonsEnabled && TableInfo.Available);
            m_CheckButton.gameObject.SetActive(isPlayButtonsEnabled && !TableInfo.Available);
        }
    }

    /// <summary>
    /// Five 64×64 slots in unscaled card coordinates are passed through ScaleRect. They are
    /// parented to a zero-size group with the Parallel optimize strategy.
    /// </summary>
    private void CreateDefaultAvatars()
    {
        var DefaultAvatarsPlace = new Rect[]
        {                                                      //  x     y    w   h
            new Rect(62f,  48f,  64f, 64f),                     // Avatar 1
            new Rect(139f, 48f,  64f, 64f),                     // Avatar 2
            new Rect(220f, 48f,  64f, 64f),                     // Avatar 3
            new Rect(301f, 48f,  64f, 64f),                     // Avatar 4
            new Rect(382f, 48f,  64f, 64f),                     // Avatar 5
        };
        var minigroup = UINode.Create(Origin, "mini_group", new Rect(0, 0, 0, 0), false);
        minigroup.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        for (Int32 i = 0; i < DefaultAvatarsPlace.Length; i++ )
        {
            var avaMini = UIImage.Create(minigroup, "mini", ScaleRect(DefaultAvatarsPlace[i]), AvatarStyle);
            m_Avatars.Add(avaMini);
        }
    }

    /// <summary>
    /// The seat rects start higher and are taller than the placeholders (y 18, height 94 against y
    /// 48, height 64). This leaves room for a 28-high nickname above a 64-high avatar placed 30
    /// units lower.
    /// </summary>
    private void CreateRealAvatars()
    {
        if(m_RealAvatarsCreated)
            return;

        m_RealAvatarsCreated = true;
        var AvatarsPlace = new Rect[]
        {                                                //  x     y    w   h
            new Rect(62f,  18f,  64f, 94f),               // Avatar 1
            new Rect(139f, 18f,  64f, 94f),               // Avatar 2
            new Rect(220f, 18f,  64f, 94f),               // Avatar 3
            new Rect(301f, 18f,  64f, 94f),               // Avatar 4
            new Rect(382f, 18f,  64f, 94f),               // Avatar 5
        };
        var avatarsLabel = UINode.Create(Origin, "avatars_group", new Rect(0, 0, 0, 0f), false);
        avatarsLabel.OptimizeStrategy = UIOptimizeStrategy.Parallel;

        for (Int32 i = 0; i < AvatarsPlace.Length; i++ )
        {
            var curRect = ScaleRect(AvatarsPlace[i]);
            // Each seat node sits at the centre of its rect with zero size, and its children are
            // offset by half the rect, so scaling the node grows the seat from its centre.
            // Example: seat 1 at Scale 1 centres at (94, 65), with the nickname at (−32, −47) and
            // the avatar at (−32, −17).
            var tempNode = UINode.Create(avatarsLabel, "avatar", new Rect(curRect.center.x, curRect.center.y, 0f, 0f), false);
            tempNode.OptimizeStrategy = UIOptimizeStrategy.Parallel;
            m_PlayerNicks.Add(UIPlayerNick.Create(tempNode, "opponent_name", new Rect(-curRect.width * 0.5f, -curRect.height * 0.5f, 64f * Scale, 28f * Scale), null, AppConfig.IS_HD ? UIRender.GetStyle("lobby_opponent_label_hd") : UIRender.GetStyle("lobby_opponent_label")));
            var avatar   = UIPlayerAvatar.Create(tempNode, "opponent_avatar", new Rect(-curRect.width * 0.5f, -curRect.height * 0.5f + 30f * Scale, 64f * Scale, 64f * Scale), null);
            // Adding the seat node here lets the phase animation grow it in with the buttons.
            m_ScaleList.Add(tempNode);
            m_PlayerAvatars.Add(avatar);
        }

    }

    /// <summary>
    /// Создать все кнопочки, что будут крепится на сам стол
    /// </summary>
    private void CreateButtons()
    {
        // Each button uses the same centring as the seats: a node at the scaled rect and a button
        // offset by minus half its size. This lets the node scale from its centre.
        if(m_ButtonsCreated)
            return;
        m_ButtonsCreated = true;

        //view button
        var viewButtonRect = new Rect(32, 369f, 140f, 43f);
        // Button positions are given in unscaled card coordinates and converted with ScaleRect
        // like the avatar slots.
        viewButtonRect = ScaleRect(viewButtonRect);

        m_ViewButton = UINode.Create(Origin, "lobby_view_node", viewButtonRect, true);
        UIButton.Create(m_ViewButton, "lobby_view_button", new Rect(-viewButtonRect.width * 0.5f, -viewButtonRect.height * 0.5f, viewButtonRect.width, viewButtonRect.height),
                                                                                 true, true, AppConfig.IS_HD, Language.Get("LOBBY_VIEW_BUTTON"), _Group => {

                    UIImage.Create(_Group, "lobby_view_button_icon", _Group.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_view_button_icon_hd") : UIRender.GetStyle("lobby_view_button_icon"));
                },
                AppConfig.IS_HD ? UIRender.GetStyle("lobby_view_button_hd") : UIRender.GetStyle("lobby_view_button")
                ,
                DoView, UIButtonHoverModificator.AppearingEffect);
        // The view button node joins m_ScaleList so the phase animation grows it in.
        m_ScaleList.Add(m_ViewButton);

        //play button
        var playButtonRect = new Rect(185, 369, 162f, 43f);
        playButtonRect = ScaleRect(playButtonRect);

        m_PlayButton = UINode.Create(Origin, "lobby_play_node", playButtonRect, true);
        UIButton.Create(m_PlayButton, "lobby_play_button", new Rect(-playButtonRect.width * 0.5f, -playButtonRect.height * 0.5f, playButtonRect.width, playButtonRect.height),
                                                                                 true, true, AppConfig.IS_HD, Language.Get("LOBBY_PLAY_BUTTON"), _Group => {

                    UIImage.Create(_Group, "lobby_play_button_icon", _Group.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_play_button_icon_hd") : UIRender.GetStyle("lobby_play_button_icon"));
                },
                AppConfig.IS_HD ? UIRender.GetStyle("lobby_play_button_hd") : UIRender.GetStyle("lobby_play_button")
                ,
                DoPlay, UIButtonHoverModificator.AppearingEffect);

        // The play button node joins m_ScaleList so the phase animation grows it in.
        m_ScaleList.Add(m_PlayButton);

        //check button
        var checkButtonRect = new Rect(185, 369, 162f, 43f);
        checkButtonRect = ScaleRect(checkButtonRect);

        m_CheckButton = UINode.Create(Origin, "lobby_check_node", checkButtonRect, true);
        UIButton.Create(m_CheckButton, "lobby_check_button", new Rect(-checkButtonRect.width * 0.5f, -checkButtonRect.height * 0.5f, checkButtonRect.width, checkButtonRect.height),
                                                                                 true, true, AppConfig.IS_HD, Language.Get("LOBBY_PLAY_BUTTON"), _Group => {

                    UIImage.Create(_Group, "lobby_play_button_icon", _Group.RectInLCS, AppConfig.IS_HD ? UIRender.GetStyle("lobby_play_button_icon_hd") : UIRender.GetStyle("lobby_play_button_icon"));
                },
                AppConfig.IS_HD ? UIRender.GetStyle("lobby_check_button_hd") : UIRender.GetStyle("lobby_check_button")
                ,
                DoCheck, UIButtonHoverModificator.AppearingEffect);

        // The check button node joins m_ScaleList so the phase animation grows it in.
        m_ScaleList.Add(m_CheckButton);

        // Applied at once so the new nodes get the current phase and the correct play/check
        // visibility before the next frame.
        UpdateAnimations();
    }

    /// <summary>
    /// Вызывается при тапе по кнопке "Наблюдать"
    /// </summary>
    protected override void DoView()
    {
        //дополнительная защита на случай, если нет игрока или нода недоступна
        if (Enabled == false || TableInfo == null) return;
        // In single-play mode outside the friends view, a table is created from TableInfo.
        // Otherwise the player joins as an observer. Both paths pass Controller.Return and the
        // TABLES location.
        if (Account.instance.ToggleMultiPlay == UILobbyController.GameMode.SinglePlay && !Settings.ShowFriends)
        {
            TableManager.instance.Create(TableInfo, Controller.Return, ExternalApp.Location.TABLES);
        }
        else
        {
            TableManager.instance.Observe(TableInfo, Controller.Return, ExternalApp.Location.TABLES);
        }
    }

    /// <summary>
    /// Вызывается при тапе по кнопке "Играть"
    /// </summary>
    protected override void DoPlay()
    {
        //дополнительная защита на случай, если нет игрока или нода недоступна
        if (Enabled == false || TableInfo == null) return;
        // Same mode split as DoView, except that the non-single path calls Play instead of
        // Observe.
        if (Account.instance.ToggleMultiPlay == UILobbyController.GameMode.SinglePlay && !Settings.ShowFriends)
        {
            TableManager.instance.Create(TableInfo, Controller.Return, ExternalApp.Location.TABLES);
        }
        else
        {
            TableManager.instance.Play(TableInfo, Controller.Return, ExternalApp.Location.TABLES);
        }
    }

    /// <summary>
    /// Вызывается при тапе по кнопке "проверить наличие места"
    /// </summary>
    private void DoCheck()
    {
        //дополнительная защита на случай, если нет игрока или нода недоступна
        if (Enabled == false || TableInfo == null) return;
        //мест нет, значит показываем причину
        if (TableInfo.Players.Length >= TableInfo.Places)
        {
            // A full table, meaning players at or above places, gets a modal dialog and an error
            // log entry keyed by the message code. Otherwise the minimum buy-in is checked, and
            // the player goes through DoPlay only if the chip check passes.
            UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("NOT_ENOUGH_PLACES_TITLE"), Language.Get("NOT_ENOUGH_PLACES_MESSAGE"), true, UIDialog.BehaviourType.HideIfHidden);
            StatisticManager.LogErrorMessage("NOT_ENOUGH_PLACES_MESSAGE");
        }
        //проверяем, хватает ли фишек на минимальный бай-ин
        else if (GameManager.instance.IsEnoughChips(TableInfo.Buyin.MinBuyin, NotEnoughChips, "NOT_ENOUGH_CHIPS_TITLE_FOR_PLAY"))
        {
            //можно переходить на стол
            DoPlay();
        }
    }

    /// <summary>
    /// Callback from the chip check. When it is called with false, the controller looks for the
    /// largest buy-in the player can afford. When it is called with true, nothing happens here.
    /// </summary>
    private void NotEnoughChips(bool _OpenStore)
    {
        if (_OpenStore == false)
        {
            Controller.FindMaxPossibleBuyin();
        }
    }

    /// <summary>
    /// Grows m_Phase by 4·deltaTime, clamped to 1. From 0 it reaches full size in 0.25 s, about 15
    /// frames at 60 fps. After that the scaling loop no longer runs.
    /// </summary>
    private void UpdateAnimations()
    {
        if(m_Enabled && m_Phase < 1f)
        {
            m_Phase = Mathf.Clamp01(m_Phase + Time.deltaTime * 4f);
            foreach(UINode Node in m_ScaleList)
            {
                Node.transform.localScale = new Vector3(m_Phase, m_Phase, 1f);
            }
        }
        if(TableInfo != null)
        {
            // Play and check visibility is recomputed every frame, so a change in Available shows
            // without an UpdateView call. The view button is not touched here.
            var hasFriends = Enabled && AppConfig.GAMES_ID.Contains(GameID.ROULETTE);
            if(m_PlayButton.IsNotNULL())
                m_PlayButton.gameObject.SetActive(hasFriends && TableInfo.Available);
            if(m_CheckButton.IsNotNULL())
                m_CheckButton.gameObject.SetActive(hasFriends && !TableInfo.Available);
        }
    }


    #endregion
}
