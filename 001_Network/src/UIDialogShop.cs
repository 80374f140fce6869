/*
 * Keeps one shop dialog in a static slot and reuses it. A repeated Instantiate retargets the
 * existing dialog's callbacks, start page, targets and holder, then re-enables it unless the call
 * is only initializing. A new dialog is built only when none exists or the stored dialog node
 * tests as gone. Closing disables the dialog instead of removing it, so it can be shown again;
 * DestroyInstance removes it. The holder observes the instance, and its destruction disables the
 * dialog through OnDestroyObserver.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIDialogShop : INodeObservable
{
	private static UIDialogShop m_Instance;

	private UIDialogModal m_Dialog;
	private UIItemShop m_Shop;
	private UINodeObserver m_Holder;

	private Action<Property> m_Success;
	private Action<bool> m_Failed;

	public static void Instantiate( UINodeObserver _Holder, PlayerInfo[] _Targets, ShopClassType _PageType, Action<Property> _Success = null, Action<bool> _Failed = null, bool _IsOnlyInitializing = false )
	{
		if ( m_Instance != null )
		{
			if ( ExtensionUINode.IsNULL( m_Instance.m_Dialog ) )
			{
				m_Instance = null;
			}
			else
			{
				// Disabled first, so an only-initializing call leaves the reused dialog hidden.
				m_Instance.m_Dialog.Disable( false );
				m_Instance.m_Success = _Success;
				m_Instance.m_Failed = _Failed;
				m_Instance.m_Shop.StartPage = _PageType;
				m_Instance.m_Shop.Targets = _Targets;
				m_Instance.SetHolder( _Holder );
				if ( !_IsOnlyInitializing )
				{
					m_Instance.m_Dialog.Enable();
				}
				return;
			}
		}
		UIDialogModal dialog = null;

		Action close = delegate
		{
			if ( ExtensionUINode.IsNotNULL( dialog ) )
			{
				dialog.Disable( false );
			}
		};
		// The instance exists before the dialog is built, because the frame builder stores m_Shop
		// on it.
		m_Instance = new UIDialogShop() { m_Success = _Success, m_Failed = _Failed };

		dialog = UIDialogModal.Instantiate(
			UIItemShop.ID + "_" + _PageType.ToString(),
			new UISize( UICamera.width - 40f, Mathf.Min( 580, UICamera.height - 60f ) ), delegate( Rect _DialogRect )
			{
				return UIWindowFrame.Create( null, "window", _DialogRect, delegate( UINode _Frame, Rect _FrameRect )
				{
					m_Instance.m_Shop = UIItemShop.Create( _Frame, "shop", _FrameRect, _Targets, _PageType
					, delegate( Property _Property )
					{
						// A purchase always closes the dialog. A failure closes it only when
						// _OpenStore is true.
						m_Instance.Success( _Property );
						close();
					}, delegate( bool _OpenStore )
					{
						m_Instance.Failed( _OpenStore );
						if ( _OpenStore )
						{
							close();
						}
					} );

					return m_Instance.m_Shop.Rect;
				}, close );
			} );
		m_Instance.m_Dialog = dialog;
		m_Instance.SetHolder( _Holder );
		// Builds the dialog and hides it immediately, so a later Instantiate finds it ready to
		// reuse.
		if ( _IsOnlyInitializing )
		{
			close();
		}
	}

	/// <summary>
	/// Removes the dialog but keeps the static instance. The next Instantiate's IsNULL check on the
	/// dialog decides whether to rebuild.
	/// </summary>
	public static void DestroyInstance ()
	{
		if ( m_Instance != null )
		{
			m_Instance.Dispose();
		}
	}

	#region INodeObservable members

	public void OnDestroyObserver ()
	{
		if ( ExtensionUINode.IsNotNULL( m_Dialog ) )
		{
			m_Dialog.Disable( false );
		}
	}
	#endregion

	private void Success( Property _Property )
	{
		if ( m_Success != null )
		{
			m_Success( _Property );
		}
	}

	private void Failed( bool _OpenStore )
	{
		if ( m_Failed != null )
		{
			m_Failed( _OpenStore );
		}
	}

	private void Dispose()
	{
		if ( ExtensionUINode.IsNotNULL( m_Dialog ) )
		{
			m_Dialog.Remove( true );
		}
	}

	/// <summary>
	/// Unobserves the previous holder before observing the new one, so only the latest holder's
	/// destruction disables the dialog. A null holder is allowed.
	/// </summary>
	private void SetHolder( UINodeObserver _Holder )
	{
		if ( m_Holder != null )
		{
			m_Holder.Unobserve( this );
		}
		m_Holder = _Holder;
		if ( m_Holder != null )
		{
			m_Holder.Observe( this );
		}
	}
}
