/*
 * Chip tray for the roulette GUI. It gives ChipTrayBase its positions, limits, chip and stack
 * creation and animations, all taken from the scene's Roulette chip store, table configuration and
 * chip animator.
 */
using UnityEngine;

[AddComponentMenu("GUI/Scripts/ChipTray")]
public class GUIChipTray : ChipTrayBase
{
	Roulette m_Roulette;

	protected override void DoAwake()
	{
		base.DoAwake();
		DoInit();
		m_Roulette = FindObjectOfType<Roulette>();
	}
	/// <summary>
	/// Starts from the top chip if there is one, else the tray anchor, then shifts x by 0.2, sets y
	/// to the chip base height plus 0.21, and shifts z by 0.07 for the local account, -0.07 for
	/// other players, or 0 without a player. For example, a top chip at (1, 0, 2) gives (1.2, base
	/// + 0.21, 2.07) for the local player.
	/// </summary>
	public override Vector3 GetInputPos(PlayerBase _Player, ChipType _ChipType = ChipType.Blue)
	{
		Vector3 result = m_TrayPos.transform.position;
		if (m_Chips.Count > 0 && m_Chips[m_Chips.Count - 1] != null)
		{
			result = m_Chips[m_Chips.Count - 1].transform.position;
		}

		float offset = 0f;
		if (_Player != null)
		{
			if (_Player.Info != null && Account.instance != null && _Player.Info.ID == Account.instance.ID)
			{
				offset = 0.07f;
			}
			else
			{
				offset = -0.07f;
			}
		}
		result = new Vector3(result.x + 0.2f, ChipAnimatorBase.GetBaseY() + 0.21f, result.z + offset);
		return result;
	}
	public override Quaternion GetInputRot()
	{
		return Quaternion.identity;
	}
	public override Vector3 GetNextPos()
	{
		return m_TrayPos.transform.position;
	}
	protected override void SetupTrayChipLabel(Chip _Chip)
	{
		_Chip.Label.GetComponent<TextMesh>().characterSize *= 0.75f;
	}
	protected override Chip CrtChip(ChipType _ChipType, PlayerBase _Player)
	{
		return m_Roulette.ChipStore.CreateChip(_Player as PlayerRoulette, _ChipType, true);
	}
	protected override bool UseOptimizedFlow()
	{
		return true;
	}
	/// <summary>
	/// Per-chip limit is the configured tray maximum plus one, doubled for chips owned by the local
	/// account; with a maximum of 10 that is 11, or 22 for own chips.
	/// </summary>
	protected override int ChipsLimit(Chip _Chip)
	{
		int result = m_Roulette.TableConfig.ActiveConfig.MaxChipNumInTray + 1;
		if (_Chip.Owner != null && _Chip.Owner.Info.ID == Account.instance.ID)
		{
			result *= 2;
		}
		return result;
	}
	protected override int ChipsLimit()
	{
		return m_Roulette.TableConfig.ActiveConfig.MaxChipNumInTray;
	}
	protected override Transform InputPosTransform()
	{
		return transform.FindChild("TrayPos").transform;
	}
	protected override IChipInfoProvider ChipInfo()
	{
		return m_Roulette;
	}
	protected override AnimationClip[] GetClips()
	{
		return m_Roulette.ChipAnimator.TiltAnimations;
	}
	protected override void UtilizeStack(ChipCreatorManager.ChipStack _Stack)
	{
		m_Roulette.ChipStore.UtilizeTrayStack(_Stack);
	}
	protected override ChipCreatorManager.ChipStack CrtStack(Vector3 _Pos)
	{
		return m_Roulette.ChipStore.CreateTrayStack(_Pos);
	}

	protected override void SetupAddedChipTransform(Chip _NewChip)
	{
		StraightChipAdding(_NewChip);
	}
	protected override void SetupRemovedChip(int _Index)
	{
		StraightChipRemoving(_Index);
	}
}
