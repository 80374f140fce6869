/*
 * Shows the insurance balloon just off the chip stack of the local account's seat, using the
 * layout and fades from GUILabelBase. Each frame UpdatePosition looks for the account player and
 * takes the top of its chip stack. It shifts that point along the seat's direction and maps it
 * from the game camera's screen onto the UI camera's world space. If no account player has a valid
 * chip position, the balloon node is hidden.
 */
using UnityEngine;

public class GUIInsuranceLabel : GUILabelBase
{
	private const float FADE_IN_TIME = 0.5f;
	private const float FADE_OUT_TIME = 0.5f;

	//============================================================================================//
	//
	protected override float ArrowOffset { get { return 0.0f; } }
	protected override string Text       { get { return Language.Get("INSURANCE"); } }
	protected override UIStyle Style     { get { return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_insurance_hd") : UIRender.GetStyle("blackjack_insurance"); } }
	protected override UIStyle StyleLeft  { get { return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_handstatus_banner_cian_s_hd") : UIRender.GetStyle("blackjack_handstatus_banner_cian_s"); } }
	protected override UIStyle StyleRight { get { return AppConfig.IS_HD ? UIRender.GetStyle("blackjack_handstatus_banner_cian_hd") : UIRender.GetStyle("blackjack_handstatus_banner_cian"); } }
	
	//============================================================================================//
	//
	public GUIInsuranceLabel() { }
	public static GUIInsuranceLabel Instantiate(UINode _Group, string _ID, Blackjack _BJ)
	{
		GUIInsuranceLabel Label = UITools.CreateObject<GUIInsuranceLabel>(_Group, _ID);
		Label.Create(_BJ);
		return Label;
	}

	//============================================================================================//
	//
	protected override void UpdatePosition()
	{
		if (m_BJ.IsNULL()) return;

		bool IsVisible = false;
		foreach (PlayerBlackjack Player in m_BJ.Players)
		{
			if (Player.Info.IsAccount) 
			{
				Vector3 TopPos = m_BJ.DealerAnimator.GetChipTopPos(Player);
				if (!TopPos.IsNaN())
				{
					IsVisible = true;
					// Direction of the seat: PlaceIndex 0, 1 and 2 rotate forward by -45, 0 and 45
					// degrees about the up axis. For example, PlaceIndex 2 gives forward turned 45
					// degrees.
					Vector3 DirToABut = Quaternion.AngleAxis((Player.PlaceIndex - 1) * 45.0f, Vector3.up) * Vector3.forward;
					// Moves the anchor 0.12 units against the seat direction, so the balloon does
					// not sit on the chips themselves.
					TopPos -= 0.12f * DirToABut;
					// Projects through the game camera to screen space and back through the UI
					// camera, so the balloon tracks the 3D chips in UI coordinates.
					Offset = UICamera.Camera.ScreenToWorldPoint(m_BJ.GUICamera.Camera.WorldToScreenPoint(TopPos));
				}
			}
		}
		m_BaloonNode.gameObject.SetActive(IsVisible);
	}
}
