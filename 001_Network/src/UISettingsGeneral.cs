/*
 * Builds the general settings panel: volume sliders, an optional multi-screen toggle with a
 * tutorial button, a language picker, and switches for chat blocking, friend statuses, gifts, VIP
 * skin, vibration and voice recognition. CreateView stacks one row per available option into a
 * vertical linked list. If the list is taller than the frame, it is wrapped in a clipped draggable
 * view; otherwise it is centred inside the panel. Most switches write straight to
 * Account.instance, while multi-screen and language changes are refused while TableManager reports
 * playing tables. UpdateMultiviewButton gates the multi-screen row on the player's level, both
 * when the view is built and whenever the panel is enabled.
 */
using UnityEngine;
using System;

public class UISettingsGeneral : UINode {

	/// <summary>
	/// Static, so every instance shares the last button handed back through CreateToggle's out
	/// parameter; it stays null until a panel is built with SUPPORT_MULTIVIEW on, and
	/// MultiviewToggle exposes it.
	/// </summary>
	private static UIButton m_TurnMultiviewOnButton = null;
	
	private UIDraggable m_ScrollView;
	private UINode m_Multiview;
	private UIText m_MultiviewRestrictionText;
	private UIButton m_MultiviewHelpButton;

	public static UISettingsGeneral Create(UINode _Parent, string _ID, Rect _Rect) {
		UISettingsGeneral result = UITools.CreateObject<UISettingsGeneral>(_Parent, _ID);
		result.Create(_Rect);
		return result;
	}

	public static UIButton MultiviewToggle { get { return m_TurnMultiviewOnButton; } }

	protected override void DoEnable() {
		base.DoEnable();

		// The scroll view exists only when the list overflowed its frame, so the reset is skipped
		// for a short, centred list.
		if (ExtensionUINode.IsNotNULL(m_ScrollView))
			m_ScrollView.ResetMoves();

		// Checking again on enable picks up a level change that happened while the panel was
		// hidden.
		UpdateMultiviewButton();
	}

	public override void Create(Rect _Rect) {
		base.Create(_Rect);
		
		CreateView();
	}
	
	private void CreateView() {
		Rect area = new Rect(0f, 0f, RectInLCS.width, RectInLCS.height - 17f);
		
		UIUtils.CreateInnerFrame(this, area, delegate(Rect _Area) {
			// The list starts with no parent and zero height; its height is measured only after
			// all rows are added, and only then is it linked into the panel or a scroll view.
			UINode settings_list = UILinkedList.Create(null, "settings_list", new Rect(0f, 0f, 740f, 0f), UILinkedList.Direction.Vertical);
			// This 30-unit spacer and the matching one at the end pad the top and bottom; the
			// overflow check below subtracts both (60 units).
			UINode.Create(settings_list, "empty", new Rect(0f, 0f, 740f, 30f));
			float total_padding = 42f;

			//Voice volume
			if (AppConfig.GAMES_ID.Contains(GameID.ROULETTE)) {
				// The voice volume row is built only when the configured games include roulette.
				UINode voice_holder = UINode.Create(settings_list, "voice_volume", new Rect(42f, 0f, _Area.xMax - 42f, 68f));
				Rect voice_label_rect = new Rect(0f, 0f, 254f, 68f);
				Rect voice_slider_area = new Rect(_Area.xMax - 540f - 42f, 14f, 486f, 38f);
				UIText.Create(voice_holder, "voice_label", voice_label_rect, Language.Get("SETTINGS_GENERAL_VOICE_VOLUME"), UIRender.GetStyle("settings_param_label"));
				UISlider voice_slider = CreateSlider(voice_holder, voice_slider_area, 
					delegate(double _Value) {
						SoundManager.instance.VoiceVol = (float)_Value;
					},
					SoundManager.instance.VoiceVol
				);
				// OnChange sets the volume live while dragging; the completed callback stores it
				// again and plays a sample so the player hears the final level.
				voice_slider.OnChangeCompleted = delegate(double _Value) {
					SoundManager.instance.VoiceVol = (float)_Value;
					SoundManager.instance.PlayVoiceByName("VoiceSettingsSample");
				};
			}

			//Effect volume
			UINode effect_holder = UINode.Create(settings_list, "effect_volume", new Rect(42f, 0f, _Area.xMax - 42f, 68f));
			Rect effect_label_rect = new Rect(0f, 0f, 254f, 68f);
			// The slider starts at xMax - 52 - 486 - 42 = xMax - 580 and is 486 wide.
			Rect effect_slider_area = new Rect(_Area.xMax - (42f + 10f) - 486f - 42f, 14f, 486f, 39f);
			UIText.Create(effect_holder, "effect_label", effect_label_rect, Language.Get("SETTINGS_GENERAL_EFFECT_VOLUME"), UIRender.GetStyle("settings_param_label"));
			UISlider effect_slider = CreateSlider(effect_holder, effect_slider_area, 
				delegate(double _Value) {
					SoundManager.instance.EffectVol = (float)_Value;
				},
				SoundManager.instance.EffectVol
			);
			effect_slider.OnChangeCompleted = delegate(double _Value) {
				SoundManager.instance.EffectVol = (float)_Value;
				SoundManager.instance.PlaySfx2D("SoundSettingsSample", -1f);
			};

			//Multiple screens settings
			if (AppConfig.SUPPORT_MULTIVIEW) {
				UINode multiview_holder = UINode.Create(settings_list, "screen_toggle", new Rect(42f, 0f, _Area.xMax - total_padding, 68f));
				Rect multiview_label_rect = new Rect(0f, 0f, 254f, 68f);
				Rect multiview_toggle_area = new Rect(_Area.xMax - 370f - total_padding, 10f, 144f, 44f);
				UIText.Create(multiview_holder, "enable_multiple_screens_label", multiview_label_rect, Language.Get("SETTINGS_GENERAL_MULTI_SCREENS_ENABLE"), UIRender.GetStyle("settings_param_label"));
				m_Multiview = UIUtils.CreateToggle(multiview_holder, multiview_toggle_area, Account.instance.EnableMultiview, delegate(bool _Value) {
					//Multiview can be enabled\disabled only when player has no active tables.
					if (TableManager.instance.HasPlayingTables()) {
						// While any table is being played the switch is refused: a dialog explains
						// why, the error key is logged and the callback returns false.
						UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR_LEAVE_TABLE_TITLE"), Language.Get("ERROR_LEAVE_TABLE_BODY"));
						StatisticManager.LogErrorMessage("ERROR_LEAVE_TABLE_BODY");
						return false;
					}

					//Repopulate and restart app here
					Account.instance.EnableMultiview = _Value;
					// The new value is stored before RestartApp so the restarted app reads it.
					GameManager.instance.RestartApp();
					return true;
					}, out m_TurnMultiviewOnButton
				);
				// The restriction text sits 10 units right of the toggle, at xMax - 258; because
				// xMax - x is then 258, the Min clamp leaves the width at 210.
				Rect multiview_text_rect = new Rect(_Area.xMax - total_padding - 370f + 144f + 10f, multiview_toggle_area.y, 210f, 44f);
				multiview_text_rect.width = Mathf.Min(multiview_text_rect.width, _Area.xMax - multiview_text_rect.x);
				m_MultiviewRestrictionText = UIText.Create(multiview_holder, "multiple_Screen_restriction_label", multiview_text_rect, Language.Get("MULTIVIEW_RESTRICTION_LABEL"), UIRender.GetStyle("settings_level_restriction"));

				//Add posibility to start multi-screen guide
				float button_horizontal_offset = 30f;
				float button_origin_x = multiview_toggle_area.xMax + button_horizontal_offset;
				// Tracing the numbers: the toggle ends at xMax - 268, the button starts 30 units
				// later at xMax - 238, and it is (xMax - 42) - (xMax - 238) - 30 = 166 wide. It
				// overlaps the restriction text, so UpdateMultiviewButton shows only one of the
				// two.
				Rect multiview_button_rect = new Rect(button_origin_x, multiview_toggle_area.y, _Area.xMax - total_padding - button_origin_x - button_horizontal_offset, 44f);
				m_MultiviewHelpButton = UIButton.Create(
					multiview_holder, "button_ok", multiview_button_rect, true, true, false, Language.Get("MULTI_TUTORIAL_HELP_BUTTON"),
					UIContentButton.ButtonType.NeutralRadial.ToStyle(), delegate(){
						// Starting the guide is blocked while tables are in play, the same way as
						// the toggle.
						if (TableManager.instance.HasPlayingTables()) {
							UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("MULTI_TUTORIAL_CANT_START_TUTORIAL"), Language.Get("ERROR_LEAVE_TABLE_BODY"));
							StatisticManager.LogErrorMessage("MULTI_TUTORIAL_CANT_START_TUTORIAL");
						}
						else {
							UIMultiviewTutorial.Create();
						}
					},
					UIButtonHoverModificator.AppearingEffect
				);
				
				// Runs once all three multi-screen widgets exist, so the first state shown already
				// matches the player's level.
				UpdateMultiviewButton();
			}

			//language switch
			UINode language_holder = UINode.Create(settings_list, "language_selector", new Rect(42f, 0f, _Area.xMax - total_padding, 68f));
			Rect language_label_rect = new Rect(0f, 0f, 254f, 68f);
			// The current language's name is right-aligned in a 212 - 42 - 20 = 150 wide box just
			// left of the button.
			Rect language_text_rect = new Rect(_Area.xMax - 540f - 42f, 0f, 212f - total_padding - 20f, 68f);
			Rect language_button = new Rect(_Area.xMax - 370f - total_padding, 10f, 290f, 48f);
			UIText.Create(language_holder, "language_label", language_label_rect, Language.Get("SETTINGS_GENERAL_LOCALIZATION"), UIRender.GetStyle("settings_param_label"));
			UIText.Create(language_holder, "language_text", language_text_rect, Language.GetLocalizedName(Language.Current), new UIStyle(UIRender.GetStyle("settings_param_label")) { Alignment = TextAnchor.MiddleRight });
			UIButton.Create(language_holder, "button_language", language_button, true, false, false, 
				Language.Get("LANGUAGE_SELECT"),
				UIContentButton.ButtonType.NeutralRadial.ToStyle(), 
				delegate() {
					//Show language select
					if (TableManager.instance.HasPlayingTables()) {
						// Opening the language list is refused while tables are in play.
						UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR_LEAVE_TABLE_TITLE"), Language.Get("ERROR_LEAVE_TABLE_BODY"));
						StatisticManager.LogErrorMessage("ERROR_LEAVE_TABLE_BODY");
					}	else {
						UIDialogLanguageList.Instantiate();
					}
				},
				UIButtonHoverModificator.AppearingEffect
			);
			
			//chat block holder
			UINode chat_holder = UINode.Create(settings_list, "chat_block", new Rect(42f, 0f, _Area.xMax - total_padding, Mathf.Max(68f, 44f)));
			Rect chat_label_rect = new Rect(0f, 10f, 254f, 68f);
			Rect chat_toggle_area = new Rect(_Area.xMax - 370f - total_padding, 21f, 144f, 44f);
			UIText.Create(chat_holder, "enable_gift_label", chat_label_rect , Language.Get("SETTINGS_GENERAL_BLOCK_CHAT"), UIRender.GetStyle("settings_param_label"));
			UIUtils.CreateToggle(chat_holder, chat_toggle_area, Account.instance.EnableBlockChat, delegate(bool _Value) {
				Account.instance.EnableBlockChat = _Value;
				return true;
				}
			);
			
			//friends online statuses
			UINode friendsyn_holder = UINode.Create(settings_list, "friends_statuses", new Rect(42f, 0f, _Area.xMax - total_padding, Mathf.Max(68f, 44f)));
			Rect friends_label_rect = new Rect(0f, 10f, 254f, 68f);
			Rect friends_toggle_area = new Rect(_Area.xMax - 370f - total_padding, 21f, 144f, 44f);
			UIText.Create(friendsyn_holder, "enable_friend_statuses_label", friends_label_rect , Language.Get("SETTINGS_FRIENDS_STATUSES_ENABLE"), UIRender.GetStyle("settings_param_label"));
			UIUtils.CreateToggle(friendsyn_holder, friends_toggle_area, Account.instance.EnableFriendsOnlineStatuses, delegate(bool _Value) {
				Account.instance.EnableFriendsOnlineStatuses = _Value;
				return true;
				}
			);
			
			//gift extending holder
			UINode gift_holder = UINode.Create(settings_list, "gift_enabled", new Rect(42f, 0f, _Area.xMax - total_padding, Mathf.Max(68f, 44f)));
			Rect gift_label_rect = new Rect(0f, 10f, 254f, 68f);
			Rect gift_toggle_area = new Rect(_Area.xMax - 370f - total_padding, 21f, 144f, 44f);
			UIText.Create(gift_holder, "enablegift_label", gift_label_rect , Language.Get("SETTINGS_GIFTS_GIFT_ENABLE"), UIRender.GetStyle("settings_param_label"));
			UIUtils.CreateToggle(gift_holder, gift_toggle_area, Account.instance.EnableGifts, delegate(bool _Value) {
				Account.instance.EnableGifts = _Value;
				return true;
				}
			);
			
			//vip skin holder
			if (Account.instance.EnableVip) {
				UINode vipskin_holder = UINode.Create(settings_list, "vip_skin_enabled", new Rect(42f, 0f, _Area.xMax - total_padding, Mathf.Max(68f, 44f)));
				Rect vipskin_label_rect = new Rect(0f, 10f, 254f, 68f);
				Rect vipskin_toggle_area = new Rect(_Area.xMax - 370f - total_padding, 21f, 144f, 44f);
				UIText.Create(vipskin_holder, "enablevipskin_label", vipskin_label_rect , Language.Get("SETTINGS_VIP_SKIN_ENABLE"), UIRender.GetStyle("settings_param_label"));
				UIUtils.CreateToggle(vipskin_holder, vipskin_toggle_area, Account.instance.EnableVipSkin, delegate(bool _Value) {
					//Device theme will be changed
					GameManager.instance.SwitchVipSkin();
					return false;
					}
				);
			}

			//vibration extending holder
			if (SystemInfo.supportsVibration) {
				UINode vibration_holder = UINode.Create(settings_list, "chat_block", new Rect(42f, 0f, _Area.xMax - total_padding, Mathf.Max(68f, 44f)));
				Rect vibration_label_rect = new Rect(0f, 10f, 254f, 68f);
				Rect vibration_toggle_area = new Rect(_Area.xMax - 370f - total_padding, 21f, 144f, 44f);
				UIText.Create(vibration_holder, "enable_gift_label", vibration_label_rect , Language.Get("SETTINGS_GENERAL_VIBRATION"), UIRender.GetStyle("settings_param_label"));
				UIUtils.CreateToggle(vibration_holder, vibration_toggle_area, Account.instance.EnableVibration, delegate(bool _Value) {
					Account.instance.EnableVibration = _Value;
					return true;
					}
				);
			}
			
			//voice recognition
			if (SpeechManager.instance != null && SpeechManager.instance.IsAvailable()) {
				// SpeechManager.instance is checked for null before IsAvailable, so the row is
				// skipped when no speech manager exists.
				UINode voice_res_holder = UINode.Create(settings_list, "voise_enabled", new Rect(42f, 0f, _Area.xMax - total_padding, Mathf.Max(68f, 44f)));
				Rect voice_res_label_rect = new Rect(0f, 10f, 254f, 68f);
				Rect voice_res_toggle_area = new Rect(_Area.xMax - 370f - total_padding, 21f, 144f, 44f);
				UIText.Create(voice_res_holder, "vr_toggle_label", voice_res_label_rect, Language.Get("SETTINGS_VOICE_RECOGNITION_ENABLE"), UIRender.GetStyle("settings_param_label"));
				UIUtils.CreateToggle(voice_res_holder, voice_res_toggle_area, Account.instance.EnableSpeechKit, delegate(bool _Value) {
					Account.instance.EnableSpeechKit = _Value;
					return true;
				}
				);
			}
			
			//add height of invisible area to provide space on top and bottom of scroll area. adjust offset
			UINode.Create(settings_list, "empty", new Rect(0f, 0f, _Area.xMax - total_padding, 30f));
		
			
			// The two 30-unit spacers are left out before comparing with the frame; for a 400-tall
			// area, a 500-tall list (440 of rows) scrolls, while a 450-tall list (390) is centred.
			if (settings_list.RectInLCS.height - 60f > _Area.height) {
				//Scrolling will be allowed
				m_ScrollView = UIDraggable.Create(this, "settings_draggable", new Rect(0f, 4f, _Area.width, _Area.height), new Vector2(0f, 1f), false);
				m_ScrollView.LinkChild(settings_list);
				// Clipping hides the rows that move outside the draggable's bounds.
				m_ScrollView.EnableAttribute(UIAttributeClipping.ID, true);
				m_ScrollView.Movable = settings_list;
			} else {
				//All will be shown. No scrolling.
				//Vertical align withing parent
				LinkChild(settings_list);
				// Centres the list vertically; for a 400-tall area and a 340-tall list the offset
				// is 30.
				settings_list.Offset = new Vector2(0f, (_Area.height - settings_list.RectInLCS.height) * 0.5f);
			}
		});	

	}
	
	private UISlider CreateSlider(UINode _BaseNode, Rect _Rect, Action<double> _OnChange, float _Default_Value) {
		// The holder is inset 40 units from the row rect (14 for the left cap and 26 for its check
		// mark) and narrowed by 79, so the caps and check marks outside it still fit.
		UINode slider_holder = UINode.Create(_BaseNode, "slider_holder", new Rect(
			_Rect.x + 14f + 26f,//offsett from parent to first thumb
			_Rect.y, 
			_Rect.width - 29f - 50f,//decrease parent width because of two check marks
			_Rect.height
		));
		//left part

		UIImage.Create(slider_holder, "slider_left", new Rect(-14f, 0f, 14f, 38f), UIRender.GetStyle("settings_volume_slider_left"));
		UIImage.Create(slider_holder, "check_left", new Rect(-38f, 0f, 24f, 38f), UIRender.GetStyle("settings_volume_slider_check"));
		
		//right part
		UIImage.Create(slider_holder, "slider_right", new Rect(slider_holder.RectInLCS.xMax - 3f, 0f, 15f, 38f), UIRender.GetStyle("settings_volume_slider_right"));
		UIImage.Create(slider_holder, "check_right", new Rect(slider_holder.RectInLCS.xMax + 15f, 0f, 24f, 38f), UIRender.GetStyle("settings_volume_slider_check"));
		
		//tracks and background
		UIImage.Create(slider_holder, "slider_image", new Rect(0f, 0f, slider_holder.RectInLCS.width, slider_holder.RectInLCS.height), UIRender.GetStyle("settings_volume_slider"));
		// The progress bar starts under the left cap at -14, and its width is (width - 50) *
		// value; for a 486-wide rect at 0.5 that is 218.
		UIImage fullSlider = UIImage.Create(slider_holder, "slider_full", new Rect(-14f, (_Rect.height - 12f)/2f, (_Rect.width - 50f) * _Default_Value, 12f), UIRender.GetStyle("settings_volume_slider_progress"));

		// Applied once up front so the bar's initial width and visibility match the starting value
		// before any drag.
		UpdateClipping(fullSlider, _Rect, _Default_Value);
		
		UISlider result = UISlider.Create(
			slider_holder,
			"slider",
			slider_holder.RectInLCS, 
			_Default_Value,
			0f,
			1f,
			UIRender.GetStyle("settings_volume_slider_none"),
			UIRender.GetStyle("settings_volume_thumb"),
			delegate (double _Value) {
				// _OnChange may be null; the progress bar is resized on every change either way.
				if (_OnChange != null)
					_OnChange(_Value);

				UpdateClipping(fullSlider, _Rect, _Value);
			}
		);

		// Called after every child, including the slider, has been added.
		slider_holder.ApplyBoundChildRectToSelf();
		return result;
	}

	private void UpdateClipping(UINode _Node, Rect _Rect, double _Value) {
		// An exact zero hides the bar instead of leaving a zero-width image; any other value
		// reactivates it and recomputes the width with the same (width - 50) * value rule.
		if (_Value == 0d) {
			_Node.gameObject.SetActive(false);
		} else {
			_Node.gameObject.SetActive(true);
			Rect r = _Node.Rect;
			r.width = (_Rect.width - 50f) * (float)_Value;
			_Node.Rect = r;
		}
	}

	private string[] GetLangNames(string[] _Languages) {
		string[] result = new string[_Languages.Length];
		
		for (int i = 0; i < _Languages.Length; i++)
			result[i] = "LANGUAGE_NAME";
		
		return result;
	}
	
	private void UpdateMultiviewButton() {
		// The multi-screen row unlocks once the account level reaches the remote restriction
		// level; below that level the toggle is dimmed to half alpha and ignores input.
		bool enabled = Account.instance.Info.Level >= RemoteConfig.MultiscreenLevelRestriction;

		// Each widget is checked separately, because they exist only when SUPPORT_MULTIVIEW built
		// them.
		if (ExtensionUINode.IsNotNULL(m_Multiview)) {
			m_Multiview.SetAlpha(enabled ? 1f : 0.5f);
			m_Multiview.IgnoreEvents = !enabled;
		}

		// The restriction text shows only while the row is locked and the help button only while
		// it is unlocked, so the two never appear together.
		if (ExtensionUINode.IsNotNULL(m_MultiviewRestrictionText))
			m_MultiviewRestrictionText.gameObject.SetActive(!enabled);

		if (ExtensionUINode.IsNotNULL(m_MultiviewHelpButton))
			m_MultiviewHelpButton.gameObject.SetActive(enabled);
	}
}
