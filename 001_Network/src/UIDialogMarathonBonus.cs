/*
 * Shows the daily marathon bonus dialog. Instantiate first refreshes bonus info from the server
 * and builds the dialog after either a reply or an error. Create sends a claim right away. When
 * the dialog is removed, it logs the hide, claims again if still available, plays a sound, and may
 * chain one follow-up dialog. Closing through a prize item runs AnimateHide, which flies the item
 * out with a star burst (AnimateRewardCoroutine, StarsRoutine) before removing the dialog. A local
 * closeClicked flag, shared by the close delegates and OnRemove, separates explicit closes from
 * outside removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Network;
using UnityEngine;

public class UIDialogMarathonBonus
{
	public enum CloseActionType
	{
		CloseButton = 1,
		Button = 2,
		Item = 3,
		OutsideDialog = 4
	}

	private const float FLY_TIME = .3f;
	private const float STAY_TIME = .6f;
	private const float FADE_TIME = .3f;
	private const float SCALE_UP = 1.05f;
	private const float SCALE_TIME = .16f;
	private const int STARS_MULT = 2;

	public static void Instantiate( bool _IsAutoOpenedDialog = true )
	{
		// The flag is cleared again in ClaimBonus once a claim reply carries bonus info.
		if ( Account.instance.DailyBonusInfo.IsAvailable )
		{
			Account.instance.MarathonDailyBonus.ShownWhenAvailable = true;
		}

		// The processing overlay is destroyed in both callbacks, so it never outlives the request.
		UIProcessing.Instantiate();
		Packet packet = new Network.Packets.SeeDailyBonus(
			_Info =>
			{
				Account.instance.DailyBonusInfo = _Info;
				UIProcessing.DestroyInstance();
				Create( _IsAutoOpenedDialog );
			},
			_Error =>
			{
				UIProcessing.DestroyInstance();
				Create( _IsAutoOpenedDialog );
				Print.LogError( "See dail bonus error: " + _Error );
			} );
		GameClient.instance.Send( packet );
	}

	/// <summary>
	/// 0.3 + 0.6 + 0.3 = 1.2 s. This caps both the wait loop in AnimateHide and StarsRoutine's run.
	/// </summary>
	private static float RewardAnimationTime
	{
		get
		{
			return FLY_TIME + STAY_TIME + FADE_TIME;
		}
	}

	private static void Create( bool _IsAutoOpenedDialog )
	{
		// The width is capped at 890 below a 1130 viewport and at 1090 otherwise, always leaving
		// 40 px of margin. For example, width 1000 gives min(960, 890) = 890, and width 1200 gives
		// min(1160, 1090) = 1090. The height is fixed at 597.
		Vector2 dialogSize = UICamera.viewPort.width <  1130f ? 
			new Vector2(Mathf.Min(UICamera.viewPort.width - 40f, 890f), 597f) :
			new Vector2(Mathf.Min(UICamera.viewPort.width - 40f, 1090f), 597f);

		#region Close

		UIDialogModal dialog = null;
		UINode pivot = null;
		bool closeClicked = false;

		// Takes the item being claimed, or null. It starts the hide animation once and then clears
		// pivot, so any later call does nothing. The dialog is removed only when the animation
		// finishes.
		Action<UIMarathonBonusItem> close = delegate( UIMarathonBonusItem _AnimatingNode )
		{
			closeClicked = true;

			if ( ExtensionUINode.IsNotNULL( pivot ) )
			{
				pivot.StartCoroutine( AnimateHide( pivot, pivot, delegate()
				{
					if ( ExtensionUINode.IsNotNULL( dialog ) )
					{
						dialog.Remove( false );
					}
				}, _AnimatingNode, dialog ) );

				pivot = null;
			}
		};

		// Passed to the window frame as its close action, so it logs a CloseButton hide before the
		// plain close.
		Action dialogClosed = delegate()
		{
			closeClicked = true;

			StatisticManager.LogDailyBonus3Hide( UIDialogMarathonBonus.CloseActionType.CloseButton );

			close( null );
		};

		#endregion

		dialog = UIDialogModal.Instantiate(
			"MarathonBonusDialog",
			new UISize( dialogSize.x, dialogSize.y ),
			delegate( Rect _DialogRect )
			{
				pivot = UINode.Create(
					null,
					"dialog_pivot",
					new Rect( 0.5f * _DialogRect.width, 0f, _DialogRect.width, _DialogRect.height ),
					true );

				UIWindowFrame.Create(
					pivot,
					"window",
					pivot.RectInLCS,
					delegate( UINode _Frame, Rect _FrameRect )
					{
						return UIMarathonBonus.Create(
							_Frame,
							"marathon_bonus",
							_FrameRect,
							close ).Rect;
					},
					dialogClosed );

				// Runs on the pivot itself, so the animation stops if the pivot is destroyed.
				pivot.StartCoroutine( AnimateShow( pivot, pivot ) );

				return pivot;
			},
			true,
			close: null,
			priority: UIPriority.Dialog,
			behaviour: UIDialog.BehaviourType.HideIfHidden,
			blockModalCheck: null,
			delayOnClose: 3f );

		SoundStore soundStore = UITools.InstantiateObject<SoundStore>( dialog, "sound_store", "DailyBonusSoundStore" );
		soundStore.Initialize();

		bool bonusIsAvailable = Account.instance.DailyBonusInfo.IsAvailable;
		List<DailyBonusInfo.Prize> prizes = new List<DailyBonusInfo.Prize>();
		// Copies the first DaysToShowCount prizes. Indexing throws if Prizes holds fewer than
		// that.
		for ( int i = 0; i < UIMarathonBonus.DaysToShowCount; i++ )
		{
			prizes.Add( Account.instance.DailyBonusInfo.Prizes[i] );
		}

		LogDailyBonus3Show( _IsAutoOpenedDialog, prizes.GetRange( 0, Mathf.Min( UIMarathonBonus.DaysToShowCount, prizes.Count ) ) );

		// On removal, these steps run in order. A hide is logged as OutsideDialog unless a close
		// delegate ran. The show stats are logged again if the bonus is still available. A claim
		// is attempted. The claim sound plays if the bonus was available at creation or still is.
		// Finally, auto-opened dialogs chain at most one follow-up, with push notifications taking
		// precedence over social login.
		dialog.OnRemove += delegate( UINode obj )
		{
			if ( !closeClicked )
			{
				StatisticManager.LogDailyBonus3Hide( CloseActionType.OutsideDialog );
			}

			if ( Account.instance.DailyBonusInfo.IsAvailable )
			{
				LogDailyBonus3Show( _IsAutoOpenedDialog, prizes.GetRange( 0, Mathf.Min( UIMarathonBonus.DaysToShowCount, prizes.Count ) ) );
			}

			ClaimBonus();

			if ( bonusIsAvailable || Account.instance.DailyBonusInfo.IsAvailable )
			{
				if ( soundStore != null )
				{
					soundStore.PlaySfx2D( "claim" );
				}
			}

			if ( Account.instance != null && _IsAutoOpenedDialog )
			{
				if ( Account.instance.EnableNotificaitonInfo.CanShowAfterDailyBonus )
				{
					UIDialogEnablePushNotifications.Instantiate();
				}
				else if ( Account.instance.SocialLoginRewardInfo.CanShow )
				{
					UIDialogSocialLoginReward.Instantiate();
				}
			}
		};

		// The claim goes out as soon as the dialog exists. The OnRemove claim sends only if the
		// info still reports the bonus as available.
		ClaimBonus();
	}

	private static void LogDailyBonus3Show( bool _IsAutoOpenedDialog, List<DailyBonusInfo.Prize> _Prizes )
	{
		StatisticManager.LogDailyBonus3Show(
			_IsAutoOpenedDialog,
			_Prizes.GetRange( 0, Mathf.Min( UIMarathonBonus.DaysToShowCount, _Prizes.Count ) ),
			Account.instance.MarathonDailyBonus.CurrentDayPrize,
			Account.instance.MarathonDailyBonus.LeftTime );
	}

	/// <summary>
	/// After 0.1 s, fades alpha from 0.1 to 1 over 0.3 s. Meanwhile it scales from 0.1 to 1.1 over
	/// 0.16 s, then eases elastically back to 1 over 0.3 s.
	/// </summary>
	private static IEnumerator AnimateShow( MonoBehaviour _MonoBehaviour, UINode _Transform )
	{
		yield return new WaitForSeconds( 0.1f );
		if ( _MonoBehaviour == null )
		{
			yield break;
		}

		_MonoBehaviour.StartCoroutine( Coroutines.ColorLerp(
			_Transform,
			new Color( 1, 1, 1, 0.1f ),
			new Color( 1, 1, 1, 1 ),
			FLY_TIME ) );

		yield return _MonoBehaviour.StartCoroutine( Coroutines.ScaleLerp(
			_Transform.transform,
			new Vector3( 0.1f, 0.1f, 0.1f ),
			new Vector3( 1.1f, 1.1f, 1.1f ),
			SCALE_TIME ) );

		yield return _MonoBehaviour.StartCoroutine( Coroutines.ScaleEaseOutElastic(
			_Transform.transform,
			new Vector3( 1.1f, 1.1f, 1.1f ),
			new Vector3( 1, 1, 1 ),
			FLY_TIME ) );
	}

	private static IEnumerator AnimateHide( MonoBehaviour _MonoBehaviour, UINode _Transform, Action _Close, UIMarathonBonusItem _AnimNode, UIDialog _Dialog )
	{
		// With no behaviour to run coroutines on, it closes at once.
		if ( _MonoBehaviour == null )
		{
			if ( _Close != null )
			{
				_Close();
			}
			yield break;
		}

		Rect itemRect = new Rect();
		UINode pivot = null;
		UINode prevStars = null;
		List<UIWinStar> stars = null;
		if ( ExtensionUINode.IsNotNULL( _AnimNode ) )
		{
			itemRect = _AnimNode.RectInWCS;
			pivot = UINode.Create(
				_Dialog,
				"pivot",
				new Rect( 0, 0, itemRect.width, itemRect.height ),
				true );
			prevStars = UINode.Create(
				pivot,
				"prev",
				pivot.RectInLCS,
				true );

			// Creates 70 stars placed on the item's border, under a new pivot parented to the
			// dialog.
			stars = new List<UIWinStar>( 70 );

			for ( int i = 0; i < 70; i++ )
			{
				stars.Add( UIWinStar.CreateAtRectBorder(
					pivot,
					"star",
					new Rect( pivot.RectInLCS.x, pivot.RectInLCS.y, pivot.RectInLCS.width, pivot.RectInLCS.height - 2 ),
					UIRender.GetStyle( "game_opponent_start" ).SpriteSize ) );
			}
		}

		// The dialog first bumps from scale 1 to 1.05.
		yield return _MonoBehaviour.StartCoroutine( Coroutines.ScaleLerp(
			_Transform.transform,
			Vector3.one,
			SCALE_UP * Vector3.one,
			SCALE_TIME ) );


		double start = Time.time;

		if ( ExtensionUINode.IsNotNULL( _AnimNode ) )
		{
			Vector2 itemPos = new Vector2( _AnimNode.RectInWCS.center.x, _AnimNode.RectInWCS.center.y );
			float scaleUp = 0.05f;

			// Reparents the item onto the new pivot so that it survives the dialog's shrink. The
			// item is shifted by minus half its size, so scaling centres on it. The pivot sits at
			// the item's old centre plus 2.5% of its size to offset the 1.05 scale. For example, a
			// 200x100 item gets +5 and +2.5.
			_AnimNode.Parent.UnlinkChild( _AnimNode );
			prevStars.LinkChild( _AnimNode );
			_AnimNode.Offset = new Vector2( -0.5f * itemRect.width, -0.5f * itemRect.height );
			pivot.Offset = itemPos + 0.5f * scaleUp * new Vector2( itemRect.width, itemRect.height );
			pivot.transform.localScale = ( 1f + scaleUp ) * Vector3.one;


			_AnimNode.StartCoroutine( AnimateRewardCoroutine( pivot, _AnimNode, stars, _Dialog ) );
		}

		// The dialog pivot then collapses from 1.1 to 0 over 0.2 s while the reward animation runs
		// separately.
		yield return _MonoBehaviour.StartCoroutine( Coroutines.ScaleLerp(
			_Transform.transform,
			1.1f * Vector3.one,
			0 * Vector3.one,
			0.2f ) );

		// Waits out the 1.2 s reward time, measured from after the bump, but stops early if the
		// item is destroyed.
		while ( ExtensionUINode.IsNotNULL( _AnimNode ) && ( Time.time - start < RewardAnimationTime ) )
		{
			yield return null;
		}

		if ( _Close != null )
		{
			_Close();
		}
	}

	/// <summary>
	/// Runs three timed phases on the detached pivot. First it flies for 0.3 s with ease-in to the
	/// screen's horizontal centre, keeping y, while the item's flag text and image fade out. Then
	/// the back glow rises to alpha 0.5 over 0.6 s. Finally, over 0.3 s, the dialog fades to 0
	/// while the pivot grows from 1.05 to 1.4 scale.
	/// </summary>
	private static IEnumerator AnimateRewardCoroutine( UINode _Pivot, UIMarathonBonusItem _Item, List<UIWinStar> _Stars, UIDialog _Dialog )
	{
		UINode claimItem = _Pivot;

		Vector2 startPos = new Vector2( claimItem.Offset.x, claimItem.Offset.y );
		Vector2 stopPos = new Vector2( 0.5f * UICamera.width, claimItem.Offset.y );

		float startTime = Time.time;

		_Pivot.StartCoroutine( StarsRoutine( _Pivot, _Stars ) );

		while ( true )
		{
			float phase = Mathf.Clamp01( ( Time.time - startTime ) / FLY_TIME );

			if ( ExtensionUINode.IsNotNULL( _Item.FlagText ) )
				_Item.FlagText.SetAlpha( 1 - phase );
			if ( ExtensionUINode.IsNotNULL( _Item.FlagImage ) )
				_Item.FlagImage.SetAlpha( 1 - phase );

			float timeTillEnd = Mathf.Max( startTime + FLY_TIME - Time.time, 0f );
			float movePhase = Utility.EaseInQuadFunc( 0f, 1f, phase );
			claimItem.Offset = Vector2.Lerp( startPos, stopPos, movePhase );

			// Ends when the clamped time left reaches zero, which leaves the pivot exactly at
			// stopPos.
			if ( Mathf.Approximately( 0f, timeTillEnd ) )
			{
				break;
			}
			yield return null;
		}

		_Item.BackGlow.gameObject.SetActive( true );
		_Item.BackGlow.transform.localScale = new Vector3( 1.07f, SCALE_UP, 1.07f );

		startTime = Time.time;

		while ( true )
		{
			float phase = Mathf.Clamp01( ( Time.time - startTime ) / STAY_TIME );

			_Item.BackGlow.SetAlpha( 0.5f * phase );

			if ( Mathf.Approximately( phase, 1f ) )
			{
				break;
			}

			yield return null;
		}

		startTime = Time.time;

		while ( true )
		{
			float phase = Mathf.Clamp01( ( Time.time - startTime ) / FADE_TIME );
			// The fourth power pushes most of the fade and growth toward the end of the 0.3 s.
			phase = Mathf.Pow( phase, 4 );
			phase = Utility.EaseInQuadFunc( 0f, 1f, phase );

			_Dialog.SetAlpha( 1 - phase );
			claimItem.transform.localScale = SCALE_UP * Vector3.one + 0.35f * phase * Vector3.one;

			if ( Mathf.Approximately( phase, 1f ) )
			{
				break;
			}

			yield return null;
		}
	}

	private static IEnumerator StarsRoutine ( UINode _Pivot, List<UIWinStar> _Stars )
	{
		// With mult 3, starsMult is Range(105, 105) = 105, and starNum = min(105, 70 − 1) = 69, so
		// stars 0 to 68 start with random delays of 0 to 1.485 s. A burst needs more than 2 s
		// since the previous one, and the loop lasts only 1.2 s, so at most one burst fires. It
		// fires on the first frame only if Time.time already exceeds 2.
		int mult = 3;

		float PrevStarTime = 0;
		float ShowWinnerStartTime = Time.time;
		float m_ShowTime = RewardAnimationTime;
		while ( true )
		{

			if ( Time.time - ShowWinnerStartTime < m_ShowTime )
			{
				if ( Time.time - PrevStarTime > 2f )
				{
					PrevStarTime = Time.time;

					float shuffleStarsPercent = mult / 1f;
					float starsMult = UnityEngine.Random.Range( Mathf.RoundToInt( shuffleStarsPercent ) * 35, Mathf.RoundToInt( shuffleStarsPercent ) * 35 );
					int starNum = Mathf.Min( (int)starsMult, _Stars.Count - 1 );
					for ( int i = 0 ; i < starNum ; i++ )
					{
						float delay = 1.5f * UnityEngine.Random.Range( 0, 100 ) / 100f;
						_Stars[i].StartAnimation( delay );
					}
				}
				yield return null;
			}
			else
			{
				break;
			}
		}
	}

	/// <summary>
	/// Sends a claim only while the bonus is available. Both the success and error replies apply
	/// any returned info, which clears ShownWhenAvailable. Only success records the claim time.
	/// </summary>
	private static void ClaimBonus()
	{
		Action<DailyBonusInfo> claimed = delegate( DailyBonusInfo _Info )
		{
			if ( _Info != null )
			{
				Account.instance.MarathonDailyBonus.ShownWhenAvailable = false;
				Account.instance.DailyBonusInfo = _Info;
			}
		};

		if ( Account.instance.DailyBonusInfo.IsAvailable )
		{
			Packet packet = new Network.Packets.ClaimDailyBonus(
				false,
				delegate( DailyBonusInfo _Info )
				{
					Print.Log( "Daily bonus claimed successed" );
					Account.instance.MarathonDailyBonus.SaveClaimTime();

					claimed( _Info );
				},
				delegate( DailyBonusInfo _Info, string _Error )
				{
					Print.LogError( "Couldn't claim daily bonus: " + _Error );

					claimed( _Info );
				} );
			GameClient.instance.Send( packet );
		}
	}
}
