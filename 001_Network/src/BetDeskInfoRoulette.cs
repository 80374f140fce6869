/*
 * Drives a roulette bet desk: it fills the min and max bet labels from the table's roulette
 * category and, when AppConfig.IS_HD is set, poses the desk by sampling rotation clips in step
 * with the GUI camera's view transitions. Awake finds the Roulette; Init must run after it,
 * setting the starting pose and subscribing to the camera's SampleAnimation event, which OnDestroy
 * unsubscribes. On each camera event a clip is chosen from the camera's from and to view modes and
 * sampled at the camera's animation phase.
 */
using UnityEngine;

public class BetDeskInfoRoulette : BetDeskInfo {
	private Animation m_Animation;
	private Roulette m_Roulette;

	private Animation Animation {
		get {
			if (m_Animation == null)
				m_Animation = GetComponent<Animation>();
			return m_Animation;
		}
	}

	/// <summary>
	/// Needs m_Roulette from Awake and a session table that is a RouletteTableInfo; the desk starts
	/// on the first frame of the perspective-to-spin clip.
	/// </summary>
	public void Init() {
		base.Init((m_Roulette.Session.Table as RouletteTableInfo).Category);

		if (AnimateDesk) {
			Animation.GetClip(AnimPerspectiveToSpin).SampleAnimation(gameObject, 0f);
		}

		m_Roulette.GUICamera.SampleAnimation += OnCameraViewChanged;
	}

	void Awake() {
		m_Roulette = FindObjectOfType<Roulette>();
	}

	void OnDestroy() {
		m_Roulette.GUICamera.SampleAnimation -= OnCameraViewChanged;
	}

	private bool AnimateDesk { get { return AppConfig.IS_HD; } }
	private string AnimPerspectiveToSpin { get { return "Desk-Rotation_Mp to Game"; } }
	private string AnimSpectateToSpin { get { return "Desk-Rotation_Intro to Game"; } }
	private string AnimOrthoToSpin { get { return "Desk-Rotation_Top to Game"; } }

	private AnimationClip ActualClip {
		get {
			var viewModeFrom = (GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.ViewModeFrom;
			var viewModeTo = (GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.ViewModeTo;

			// A clip is chosen only for a move into or out of Spin between two different modes;
			// Spectate takes precedence over Perspective, which takes precedence over Orthogonal.
			if ((viewModeTo != GUICameraRoulette.ViewModeRoulette.Spin && viewModeFrom != GUICameraRoulette.ViewModeRoulette.Spin) || viewModeFrom == viewModeTo)
				return null;

			if(viewModeTo == GUICameraRoulette.ViewModeRoulette.Spectate || viewModeFrom == GUICameraRoulette.ViewModeRoulette.Spectate) {
				return Animation.GetClip(AnimSpectateToSpin);
			}

			if(viewModeFrom == GUICameraRoulette.ViewModeRoulette.Perspective || viewModeTo == GUICameraRoulette.ViewModeRoulette.Perspective) {
				return Animation.GetClip(AnimPerspectiveToSpin);
			}

			if(viewModeFrom == GUICameraRoulette.ViewModeRoulette.Orthogonal || viewModeTo == GUICameraRoulette.ViewModeRoulette.Orthogonal) {
				return Animation.GetClip(AnimOrthoToSpin);
			}

			return null;
		}
	}

	private bool NeedToSwitchAnimation {
		get {
			if ((GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.ViewModeFrom != GUICameraRoulette.ViewModeRoulette.Spin
			   && (GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.ViewModeTo != GUICameraRoulette.ViewModeRoulette.Spin
			   || m_Roulette.GUICamera.ViewModeFrom == m_Roulette.GUICamera.ViewModeTo)
				return false;
			return true;
		}
	}

	protected override void InitBetLabels() {
		var category = m_TableCategory as RouletteCategory;
		double min = double.MaxValue;
		double max = 0.0;
		BetMinMax minMax;
		// Only the entry keyed 1 is read; if it is absent, double.MaxValue and 0.0 are passed to
		// the labels unchanged.
		if(category.Bets.TryGetValue(1, out minMax)) {
			min = (minMax.MinBet < min) ? minMax.MinBet : min;
			max = (minMax.MaxBet > max) ? minMax.MaxBet : max;
		}

		SetMinBetValue(min);
		SetMaxBetValue(max);
	}

	private void UpdateViewMode() {
		if (!AnimateDesk)
			return;

		if (!NeedToSwitchAnimation)
			return;

		var clip = ActualClip;

		if (clip == null)
			return;

		// The camera phase scales the clip length: a 2 s clip at phase 0.25 is sampled at 0.5 s.
		clip.SampleAnimation(gameObject, clip.length * m_Roulette.GUICamera.AnimationPhase);
	}

	private void OnCameraViewChanged() {
		UpdateViewMode();
	}
}
