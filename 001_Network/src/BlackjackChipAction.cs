using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of the blackjack table's chip steps: it waits its start delay, calls _OnStart,
/// applies its change to the chips (build a stack for an amount, move a stack, send chips to a
/// tray or the bank), lasts its duration (nothing when instant), waits its stop delay and then
/// calls _OnFinish. Chips are real objects of the chip store; their art is a placeholder.
/// </summary>
public abstract class BlackjackChipAction : BlackjackAction
{
	#region Constants

	/// <summary>How long a chip move lasts.</summary>
	public const float MOVE_TIME = 0.3f;

	/// <summary>The height of one chip in a stack.</summary>
	public const float CHIP_HEIGHT = 0.004f;

	#endregion

	#region Fields

	private Action m_OnStart;
	private Action m_OnFinish;
	private bool m_Instant;
	private float m_StartDelay;
	private float m_StopDelay;
	private float m_Duration;
	private float m_Begin;
	private int m_Stage;

	#endregion

	#region Public

	protected BlackjackChipAction(Action _OnStart, Action _OnFinish, bool _Instant, float _StartDelay = 0f, float _StopDelay = 0f, float _Duration = MOVE_TIME)
	{
		m_OnStart = _OnStart;
		m_OnFinish = _OnFinish;
		m_Instant = _Instant;
		m_StartDelay = Mathf.Max(0f, _StartDelay);
		m_StopDelay = Mathf.Max(0f, _StopDelay);
		m_Duration = Mathf.Max(0f, _Duration);
	}

	/// <summary>True when the step jumps to its end.</summary>
	public bool Instant { get { return m_Instant; } }

	public override void Start()
	{
		m_Begin = Time.time;
		m_Stage = 0;
		if (m_Instant)
		{
			Begin();
			Apply();
			Pop();
			return;
		}
		Update();
	}

	public override void Update()
	{
		float t = Time.time - m_Begin;
		if (m_Stage == 0 && t >= m_StartDelay)
		{
			m_Stage = 1;
			Begin();
			Apply();
		}
		if (m_Stage == 1 && t >= m_StartDelay + m_Duration + m_StopDelay)
		{
			m_Stage = 2;
			Pop();
		}
	}

	public override void Stop()
	{
		if (m_OnFinish != null)
			m_OnFinish();
	}

	public override void Abort()
	{
		if (m_Stage == 0)
		{
			m_Stage = 1;
			Apply();
		}
	}

	#endregion

	#region Protected

	/// <summary>The change the step makes to the chips.</summary>
	protected abstract void Apply();

	/// <summary>Builds the chips making _Amount (largest first, or _Types when given) for _Owner.</summary>
	protected static List<Chip> CreateChips(ChipStoreBase _Store, IChipInfoProvider _Info, PlayerBase _Owner, double _Amount, List<ChipType> _Types, int _MaxCount)
	{
		List<Chip> chips = new List<Chip>();
		if (_Store == null)
			return chips;
		List<ChipType> types = _Types;
		if ((types == null || types.Count == 0) && _Info != null && _Amount > 0)
			types = ChipMath.ChangeChips(_Info, (long)Math.Round(_Amount), true, _MaxCount > 0 ? _MaxCount : int.MaxValue);
		if (types == null)
			return chips;
		foreach (ChipType type in types)
		{
			Chip chip = _Store.CreateChip(_Owner, type, false);
			if (chip != null)
				chips.Add(chip);
		}
		return chips;
	}

	/// <summary>Stacks _Chips upwards from _Base.</summary>
	protected static void PlaceStack(List<Chip> _Chips, Vector3 _Base)
	{
		for (int i = 0; i < _Chips.Count; i++)
			if (_Chips[i] != null)
				_Chips[i].transform.position = _Base + new Vector3(0f, CHIP_HEIGHT * i, 0f);
	}

	/// <summary>Sends _Chips back into _Tray (their kinds) and to the store; empties the list.</summary>
	protected static void ReturnToTray(List<Chip> _Chips, IChipTray _Tray, PlayerBase _Player)
	{
		foreach (Chip chip in new List<Chip>(_Chips))
		{
			if (chip == null || chip.InStore)
				continue;
			if (_Tray != null)
				_Tray.AddChipInTheEnd(_Player, chip.Type, false, false);
			chip.Utilize();
		}
		_Chips.Clear();
	}

	/// <summary>Gives _Chips back to their store; empties the list.</summary>
	protected static void Utilize(List<Chip> _Chips)
	{
		foreach (Chip chip in new List<Chip>(_Chips))
			if (chip != null && !chip.InStore)
				chip.Utilize();
		_Chips.Clear();
	}

	#endregion

	#region Private

	private void Begin()
	{
		if (m_OnStart != null)
		{
			Action start = m_OnStart;
			m_OnStart = null;
			start();
		}
	}

	#endregion
}
