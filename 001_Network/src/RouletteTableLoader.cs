/*
 * Drives the client side of entering and leaving roulette tables: quick play, observing, joining
 * with a buy-in, creating, fetching table info and leaving. Each entry path shows a loading
 * overlay and sends one roulette packet through GameClient, with success, error and timeout
 * callbacks. On success, observe and join build a Session and pass it to LoadTable. Observing and
 * joining start buffering table events with EventBuffer.BeginListenTable before the packet goes
 * out, and end it on error or timeout. Quick play and table creation both finish by calling Play,
 * so they share its chip check and join request.
 */
using Network;
using Network.Packets;
using System;
using UnityEngine;
using System.Security.Cryptography;
using System.Collections.Generic;

[SupportGame(GameID.ROULETTE)]
public class RouletteTableLoader : SceneTableLoader
{
	override public string SceneFileName
	{
		get
		{
			return "RouletteTable";
		}
	}

	override public void PlayNow(Action _Return)
	{
		// The success and timeout callbacks below report matching metrics; the error callback logs
		// a statistic and shows a dialog instead.
		MetricsManager.instance.Send( MetricsEventType.PLAYNOW_REQUEST );
		UIBlurredLoader.Instantiate(delegate()
		{
			GameClient.instance.Send(new PlayNowRoulette(Account.instance.RouletteTypeChoose,
				delegate(TableInfo _Table)
				{
                    MetricsManager.instance.Send( MetricsEventType.PLAYNOW_SUCCESS, new Dictionary<string, string>{ { "players", _Table.Players.Length.ToString() } } );
					UIBlurredLoader.DestroyInstance();
					// Joins without the buy-in dialog and marks the session as quick play, so Play
					// uses the table's stored buy-in or its minimum.
					Play(_Table, _Return, false, true);
				},
				delegate(string _Error)
				{
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_PLAYNOW"), true, UIDialog.BehaviourType.HideIfHidden);
					
					StatisticManager.LogErrorMessage("ERROR_PACKET_PLAYNOW");
					UIBlurredLoader.DestroyInstance();
				},
				delegate()
				{
					MetricsManager.instance.Send( MetricsEventType.PLAYNOW_TIMEOUT );
					UIBlurredLoader.DestroyInstance();
				}));
		}, Language.Get("TABLE_LOADING_TITLE"));
	}
	
	override public void Observe(TableInfo _Join, Action _Return)
	{
		UIBlurredLoader.Instantiate(delegate()
		{
			// Buffering for this table starts before the request is sent; the error and timeout
			// callbacks end it, while success hands the table to LoadTable without closing the
			// loader here.
			CheckServerIDIsValid(_Join.ServerID);
			EventBuffer.BeginListenTable(_Join.ID);
			GameClient.instance.Send(new ObserveRouletteTable(_Join.ID,
				delegate(TableInfo _Table)
				{
					LoadTable(new Session(_Table, true, _Return));					
				},
				delegate(string _Error)
				{
					UIBlurredLoader.DestroyInstance();
					UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_SPECTATE"), true, UIDialog.BehaviourType.HideIfHidden);
					
					StatisticManager.LogErrorMessage("ERROR_PACKET_SPECTATE");
					EventBuffer.FinishListenTable(_Join.ID);
				},
				delegate()
				{
					UIBlurredLoader.DestroyInstance();
					EventBuffer.FinishListenTable(_Join.ID);
				}));
		}, Language.Get("TABLE_LOADING_TITLE"));
	}
	
	override public void Play(TableInfo _Join, int _Place, Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false) { }
	override public void Play(TableInfo _Join, Action _Return, bool _ChipsDialog = false, bool _IsPlayNow = false )
	{
		// Shared by both join paths: if the amount fails the chip check, no join request is sent.
		Action<long, bool> JointableAction = (_Amount, _AutoRebuyEnabled) =>
		{
			if (GameManager.instance.IsEnoughChips(_Amount, null, "NOT_ENOUGH_CHIPS_TITLE"))
			{
				UIBlurredLoader.Instantiate(delegate()
				{
					CheckServerIDIsValid(_Join.ServerID);
					EventBuffer.BeginListenTable(_Join.ID);
					GameClient.instance.Send(new JoinRouletteTable(_Join.ID, _Amount, _AutoRebuyEnabled,
						delegate(RouletteTableInfo _Table)
						{
							LoadTable(new Session(_Table, false, _Return, _IsPlayNow, _AutoRebuyEnabled));
						},
						delegate(string _Error)
						{
							UIBlurredLoader.DestroyInstance();
							UIDialogText.Instantiate(UIDialogModal.DEFAULT_ID, Language.Get("ERROR"), Language.Get("ERROR_PACKET_JOINTABLE"), true, UIDialog.BehaviourType.HideIfHidden);
							
							StatisticManager.LogErrorMessage("ERROR_PACKET_JOINTABLE");
							EventBuffer.FinishListenTable(_Join.ID);
						},
						delegate()
						{
							UIBlurredLoader.DestroyInstance();
							EventBuffer.FinishListenTable(_Join.ID);
						}));
				}, Language.Get("TABLE_LOADING_TITLE"));
			}
		};
		if (!_ChipsDialog)
		{
			// Example: YourBuyIn 0 and MinBuyin 500 give a join with 500 chips; a non-zero
			// YourBuyIn is used as is.
			var amount = _Join.YourBuyIn;
			if (amount == 0)
			{
				amount = _Join.Buyin.MinBuyin;
			}
			JointableAction((long)amount, _Join.AutoRebuyEnabled);
		}
		else
		{
			// Lets the user choose the amount and the auto-rebuy setting, starting from the
			// table's current auto-rebuy flag.
			UIDialogChipsBuyInGame.Instantiate(null, _Join, Account.instance.DialogHolder,
			delegate(long _Amount, bool _AutoRebuyEnabled)
			{
				JointableAction(_Amount, _AutoRebuyEnabled);
			}
			, null, _Join.AutoRebuyEnabled);
		}
	}

	override public void Create(TableInfo _Create, Action _Return)
	{
		// Only roulette tables can be created here; any other TableInfo is logged and dropped.
		var table = _Create as RouletteTableInfo;
		if (table == null)
		{
			Print.LogError("Expected RouletteTableInfo, got: " + _Create);
			return;
		}
		// The minimum buy-in is checked before any request is sent.
		if (!GameManager.instance.IsEnoughChips(_Create.Buyin.MinBuyin, null, "NOT_ENOUGH_CHIPS_TITLE_FOR_PLAY"))
		{
			return;
		}

		Action CreateAction = delegate()
		{
			GameClient.instance.Send(new CreateRouletteTable(table.Type, table.Category.ID, _Create.Private,
			delegate(RouletteTableInfo _Table)
			{
				// Each callback closes the overlay that matches the one opened below for this
				// privacy setting.
				if (!_Create.Private)
				{
					UIProcessing.DestroyInstance();
				}
				else
				{
					UIBlurredLoader.DestroyInstance();
				}
				// Public tables open the buy-in dialog; private ones join straight away with the
				// stored or minimum buy-in.
				Play(_Table, _Return, !_Create.Private, false);
			},
			delegate(string _Error)
			{
				if (!_Create.Private)
				{
					UIProcessing.DestroyInstance();
				}
				else
				{
					UIBlurredLoader.DestroyInstance();
				}
				InstantiateCreateTableError();
			},
			delegate()
			{
				if (!_Create.Private)
				{
					UIProcessing.DestroyInstance();
				}
				else
				{
					UIBlurredLoader.DestroyInstance();
				}
			}));
		};
		// Public tables show the UIProcessing overlay and send at once; private ones send from
		// inside the blurred loader.
		if (!_Create.Private)
		{
			UIProcessing.Instantiate();
			CreateAction();
		}
		else
		{
			UIBlurredLoader.Instantiate(CreateAction, Language.Get("TABLE_LOADING_TITLE"));
		}
	}
	override public void RequestInfo(TableInfo _Table, Action<TableInfo> _Success, Action<string> _Failed)
	{
		GameClient.instance.Send(new ShowRouletteTable(_Table.ID, _Success, _Failed));
	}
	override public void Leave(TableInfo _Table, Action _Success)
	{
		// A table whose ID is ulong.MaxValue sends no leave request and _Success is not called.
		if (_Table.ID != ulong.MaxValue)
		{
			GameClient.instance.Send(new LeaveRouletteTable(_Table.ID, _Success));
		}
	}
}
