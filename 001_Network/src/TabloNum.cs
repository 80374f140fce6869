using System;
using UnityEngine;

/// <summary>
/// The result number board beside the wheel: shows the last drawn number. Placeholder art with a
/// text mesh.
/// </summary>
public class TabloNum : MonoBehaviour
{
	#region Fields
	private CellType m_Number = CellType.Unknown;
	private float m_AnimationPhase;
	#endregion

	#region Properties
	/// <summary>The number shown, Unknown before the first spin.</summary>
	public CellType Number { get { return m_Number; } }
	/// <summary>The phase of the board's show animation, 0..1.</summary>
	public float AnimationPhase { get { return m_AnimationPhase; } }
	#endregion

	#region Methods
	/// <summary>Shows _Number.</summary>
	public void SetNumber(CellType _Number)
	{
		m_Number = _Number;
		TextMesh text = GetComponent<TextMesh>();
		if (text != null)
			text.text = _Number == CellType.Unknown ? string.Empty : Cell.TypeToString(_Number);
	}

	/// <summary>Samples the board's show animation at _Phase.</summary>
	public void SampleAnimation(float _Phase)
	{
		m_AnimationPhase = Mathf.Clamp01(_Phase);
	}

	/// <summary>
	/// The table animation's sampler: follows the clip's time in _Arg as a phase of its length
	/// (0 at the start, 1 at the end), e.g. 0.5 s of a 2 s clip gives 0.25.
	/// </summary>
	public void SampleAnimation(TableAnimationManager.AnimationArg _Arg)
	{
		SampleAnimation(_Arg.FinishTime > 0f ? _Arg.CurTime / _Arg.FinishTime : 0f);
	}
	#endregion
}
