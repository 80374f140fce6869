/*
 * Drives one chair's position and visibility on the table. Appear and Disappear flip a visibility
 * flag and restart the fade and move clocks, while MoveTo calls queue destinations that are taken
 * one at a time once the chair is neither moving nor fading. Each frame Update re-queues a z shift
 * if the camera view mode changed, then fades the chair and optional shadow, dequeues the next
 * move if idle, and interpolates toward the current target plus a visibility z offset. The payout
 * place child is detached in Awake and repositioned while the chair is hidden. The player and
 * button anchors are chosen by the HD flag, spectate state and camera mode.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("GUI/Scripts/Chair")]
public class GUIChair : MonoBehaviour
{
	/// <summary>
	/// One queued move: destination, duration in seconds, and whether the phase is used linearly;
	/// non-linear moves take the square root of the phase, so they start fast and ease out.
	/// </summary>
	private class MoveDesc
	{
		public Vector3 Pos;
		public float Time;
		public bool Linear;

		public MoveDesc(Vector3 _Pos, float _Time, bool _Linear)
		{
			this.Pos = _Pos;
			this.Time = _Time;
			this.Linear = _Linear;
		}
	}


	private const float MOVE_VELOCITY = 7f;
	private const float FADE_TIME = 0.3f;
	private const float MOVE_TIME = 0.3f;
	/// <summary>
	/// Duration of the linear move queued on a view mode change, longer than the 0.3 s used by
	/// ordinary moves.
	/// </summary>
	private const float OFFSET_POS_TIME = 1.3f;
	/// <summary>
	/// Within this many seconds of Start, Appear, Disappear and InitNextMovePoint backdate their
	/// clocks so the animation completes immediately.
	/// </summary>
	public const float SKIP_TIME = 2f;

	private Transform m_PlayerPlaceCache;
	private Transform m_PlayerSpectatePlace;
	private Transform m_PlayerPerspectivePlace;
	private Transform m_PlayerTopPlace;
	private Transform m_ButtonsSpectatePlace;
	private Transform m_ButtonsPerspectivePlace;
	private Transform m_ButtonsTopPlace;
	private Transform m_PayPlaceCache;
	// it's very rare case, so it is preferable to spend time if there is no shadow, rather than store it in the most of cases
	private Transform m_Shadow; 
	private float m_StartMoveTime;
	private float m_StartFadeTime;
	/// <summary>
	/// World z of the player place captured in Awake; MoveChairPhase restores it after every step
	/// so the player anchor keeps its z while the chair slides.
	/// </summary>
	private float m_PlayerPlaceOriginalZ;
	private bool m_PosInited;
	private float m_StartTime;
	private Vector3 m_StartPos;
	private Roulette m_Roulette;
	private bool m_AlwaysSHowPlayer;
	/// <summary>
	/// View mode z offset already applied; Update compares it with VieModeOffset to detect a mode
	/// switch.
	/// </summary>
	private float m_CurrViewModeOffset;
	private bool m_HardHidden;
	private Mesh m_SharedMesh;
	private MoveDesc m_CurrMoveDesc;
	private Renderer m_ChairRenderer;
	private Renderer m_ShadowRenderer;


	/// <summary>
	/// Sign of the hide offset: hidden chairs rest 3 units toward +z when true, 3 units toward -z
	/// when false.
	/// </summary>
	[SerializeField]
	private bool m_HideInPositiveZDirection = true;

	/// <summary>
	/// Destination of the current move without the visibility offset; GetTargetWithHideOffset adds
	/// that offset along z.
	/// </summary>
	Vector3 m_Target = Vector3.zero;
	public Transform PayPlace
	{
		get
		{
			return m_PayPlaceCache;
		}
	}
	/// <summary>
	/// Outside HD this is the single playerplace child; in HD it is the spectate anchor when
	/// spectating, otherwise the top anchor for an orthogonal camera or the perspective anchor.
	/// </summary>
	public Transform PlayerPlace 
	{
		get
		{
			if (!AppConfig.IS_HD)
			{
				return m_PlayerPlaceCache;
			}
			else
			{
				if (m_Roulette.Session.Spectate)
				{
					return m_PlayerSpectatePlace;
				}
				else
				{
					if ((GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.Mode == GUICameraRoulette.ViewModeRoulette.Orthogonal)
					{
						return m_PlayerTopPlace;
					}
					else
					{
						return m_PlayerPerspectivePlace;
					}
				}
			}
		}
	}
	/// <summary>
	/// Same anchor choice as PlayerPlace, plus m_LastMoveOffset so the buttons trail the chair
	/// while it is still short of its target.
	/// </summary>
	public Vector3 ButtonsPlace
	{
		get
		{
			if (!AppConfig.IS_HD)
			{
				return m_PlayerPlaceCache.position + m_LastMoveOffset;
			}
			else
			{
				if (m_Roulette.Session.Spectate)
				{
					return m_ButtonsSpectatePlace.position + m_LastMoveOffset;
				}
				else
				{
					if ((GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.Mode == GUICameraRoulette.ViewModeRoulette.Orthogonal)
					{
						return m_ButtonsTopPlace.position + m_LastMoveOffset;
					}
					else
					{
						return m_ButtonsPerspectivePlace.position + m_LastMoveOffset;
					}
				}
			}
		}
	}
	public bool IsFading { get; private set; }
	public bool IsVisible { get; private set; }
	public int Index { get; set; }
	public Vector3 PositionWithoutHide
	{
		get
		{
			return m_Target;
		}
	}
	/// <summary>
	/// Only z is compared, with a 0.2 tolerance. With target z 0 and a hidden chair offset +3, a
	/// chair at z 2.85 gives |3 - 2.85| = 0.15, so it counts as stopped.
	/// </summary>
	public bool IsMoving
	{
		get
		{
			return Mathf.Abs((m_Target + new Vector3(0, 0, Offset)).z - transform.position.z) >= 0.2f;
		}
	}
	private float Offset
	{
		get
		{
			return IsVisible ? AppearOffset : HideOffset;
		}
	}
	private float HideOffset
	{
		get
		{
			return m_HideInPositiveZDirection ? 3f : -3f;
		}
	}
	private float VieModeOffset
	{
		get
		{
			if (!AppConfig.IS_HD)
			{
				return 0f;
			}
			// Only the orthogonal HD camera mode shifts chairs along z; all other cases give 0.
			return (GUICameraRoulette.ViewModeRoulette)m_Roulette.GUICamera.Mode == GUICameraRoulette.ViewModeRoulette.Orthogonal ? -0.808954f : 0f;
		}
	}
	private float AppearOffset
	{
		get
		{
			return 0f;
		}
	}
	private Vector3 HardHideOffset
	{
		get
		{
			return 100f * Vector3.up;
		}
	}

	/// <summary>
	/// FIFO of pending moves, consumed by CheckMoveMap or drained at once by InstantMoveFinish.
	/// </summary>
	Queue<MoveDesc> m_MoveMap = new Queue<MoveDesc>();
	/// <summary>
	/// Chair position minus its target after the last step; it becomes zero once the chair snaps
	/// onto the target.
	/// </summary>
	Vector3 m_LastMoveOffset = Vector3.zero;

	void Awake()
	{
		m_ChairRenderer = GetComponent<Renderer>();
		
		m_PayPlaceCache = transform.FindChild("payplace");
		m_PlayerPlaceCache = transform.FindChild("playerplace");

		if (m_PayPlaceCache == null)
		{
			Print.LogError("PayPlace is null!");
		}
		if (m_PlayerPlaceCache == null)
		{
			Print.LogError("PlayerPlace is null!");
		}

		// The view-specific anchors are looked up under playerplace, not directly under the chair.
		m_PlayerSpectatePlace = m_PlayerPlaceCache.FindChild("playerplacespectate");
		m_PlayerPerspectivePlace = m_PlayerPlaceCache.FindChild("playerplaceperspective");
		m_PlayerTopPlace = m_PlayerPlaceCache.FindChild("playerplacetop");
		m_ButtonsSpectatePlace = m_PlayerPlaceCache.FindChild("buttonsplacespectate");
		m_ButtonsPerspectivePlace = m_PlayerPlaceCache.FindChild("buttonsplaceperspective");
		m_ButtonsTopPlace = m_PlayerPlaceCache.FindChild("buttonsplacetop");

		// Find if there is shadow
		m_Shadow = transform.FindChild("shadow");
		if (m_Shadow != null)
		{
			m_ShadowRenderer = m_Shadow.GetComponent<Renderer>();
		}

		// Target and start both begin at the placed position, so MoveChair has nothing to do until
		// a move or visibility change.
		m_Target = transform.position;
		m_PlayerPlaceOriginalZ = m_PlayerPlaceCache.position.z;
		IsFading = false;
		IsVisible = true;
		m_StartPos = transform.position;
		m_Roulette = FindObjectOfType<Roulette>();

		// PayPlace must be independent from chair, so dettach it from chair and save as a reference here
		m_PayPlaceCache.transform.parent = null;

		// Do not show payout place until chair is hiding
		m_PayPlaceCache.gameObject.SetActive(false);
		
		// Kept so HardHide can put the mesh back after clearing it.
		m_SharedMesh = GetComponent<MeshFilter>().sharedMesh;
	}
	/// <summary>
	/// The payout place is unparented, so it does not go away with the chair. The activeSelf check
	/// skips the case where this object itself was switched off with SetActive(false).
	/// </summary>
	void OnDisable()
	{
		if (gameObject.activeSelf && m_PayPlaceCache != null)
		{
			DestroyImmediate(m_PayPlaceCache.gameObject);
		}
	}
	/// <summary>
	/// Reference time for the SKIP_TIME window.
	/// </summary>
	void Start()
	{
		m_StartTime = Time.time;
	}
	void Update()
	{
		if (m_Roulette.Session == null)
		{
			return;
		}
		#region Offset position in case if mode is changed
		// Pending moves are first completed instantly; the queue is then empty, so
		// GetFinalPosTarget returns m_Target. A linear move is then queued by the mode difference,
		// for example -0.808954 on z when switching into orthogonal and +0.808954 when switching
		// back.
		if (m_CurrViewModeOffset != VieModeOffset)
		{
			InstantMoveFinish();
			MoveTo(new MoveDesc(GetFinalPosTarget() + new Vector3(0, 0, VieModeOffset - m_CurrViewModeOffset), OFFSET_POS_TIME, true));
			m_CurrViewModeOffset = VieModeOffset;
		}
		#endregion
		
		// Fading runs first so IsFading is current when CheckMoveMap decides whether to start the
		// next move.
		FadeChair();
		CheckMoveMap();
		MoveChair();
	}

	/// <summary>
	/// When chair is changing appearance, it makes visible shader swiching even when chair is invisible.
	/// Calling this method you can hide chair mesh permanently till you set hide falue to false.
	/// </summary>
	/// <param name="_Hide">Hide or render</param>
	public void HardHide(bool _Hide)
	{
		// Repeated calls with the same value do nothing. Clearing the mesh hides the chair
		// whatever the renderer state; unhiding restores the shared mesh saved in Awake.
		if (m_HardHidden == _Hide)
		{
			return;
		}
		m_HardHidden = _Hide;
		MeshFilter meshFilter = GetComponent<MeshFilter>();
		if (_Hide)
		{
			meshFilter.mesh = null;
		}
		else
		{
			meshFilter.mesh = m_SharedMesh;
		}
	}

	/// <summary>
	/// Keeps the current target's z and replaces only x and y.
	/// </summary>
	public void MoveToAndKeepHiding(Vector3 _Pos)
	{
		MoveTo(new Vector3(_Pos.x, _Pos.y, m_Target.z));
	}
	/// <summary>
	/// Queues a non-linear 0.3 s move that begins only after the chair stops moving and fading.
	/// </summary>
	public void MoveTo(Vector3 _Pos)
	{
		m_MoveMap.Enqueue(new MoveDesc(_Pos, MOVE_TIME, false));
	}

	/// <summary>
	/// The clocks restart from the current position only on a hidden-to-visible change. Inside the
	/// SKIP_TIME window they are set 0.6 s back, past both the 0.3 s fade and the 0.3 s move, so
	/// the chair snaps into place.
	/// </summary>
	public void Appear()
	{
		if (!IsVisible)
		{
			m_StartFadeTime = Time.time;
			m_StartMoveTime = Time.time;
			m_StartPos = transform.position;
			IsFading = true;
		}

		// Time offset must be wider than move time offset, so chair would stay in rest place for some seconds
		if (Time.time - m_StartTime < SKIP_TIME)
		{
			m_StartFadeTime = Time.time - MOVE_TIME - MOVE_TIME;
			m_StartMoveTime = m_StartFadeTime;
		}
		IsVisible = true;
	}
	/// <summary>
	/// Mirrors Appear for the visible-to-hidden change.
	/// </summary>
	public void Disappear()
	{
		if (IsVisible)
		{
			m_StartFadeTime = Time.time;
			m_StartMoveTime = Time.time;
			m_StartPos = transform.position;
			IsFading = true;
		}

		// Time offset must be wider than move time offset, so chair would stay in rest place for some seconds
		if (Time.time - m_StartTime < SKIP_TIME)
		{
			m_StartFadeTime = Time.time - MOVE_TIME - MOVE_TIME;
			m_StartMoveTime = m_StartFadeTime;
		}
		IsVisible = false;
	}

	public bool ShowPlayer()
	{
		// The && terms bind first: the player shows when forced, or when the chair is hidden, its
		// renderer is off and no fade is running.
		return m_AlwaysSHowPlayer || !IsVisible && !m_ChairRenderer.enabled && !IsFading;
	}

	private void MoveTo(MoveDesc _Desc)
	{
		m_MoveMap.Enqueue(_Desc);
	}
	private void CheckMoveMap()
	{
		if (!IsMoving && !IsFading && m_MoveMap.Count > 0)
		{
			InitNextMovePoint();
		}
	}
	/// <summary>
	/// The hide offset is not stored in m_Target; MoveChair adds it each frame, so a later
	/// visibility change retargets the same move.
	/// </summary>
	private void InitNextMovePoint()
	{
		MoveDesc _Desc = m_MoveMap.Dequeue();
		m_CurrMoveDesc = _Desc;
		Vector3 nextPost = _Desc.Pos;
		m_StartMoveTime = Time.time;
		m_StartPos = transform.position;
		m_Target = nextPost;
		// Time offset must be wider than move time offset, so chair would stay in rest place for some seconds
		if (Time.time - m_StartTime < SKIP_TIME)
		{
			m_StartMoveTime = Time.time - MOVE_TIME - MOVE_TIME;
		}
		if (!m_PosInited || Time.time - m_StartTime < SKIP_TIME)
		{
			m_PosInited = true;
		}
	}
	/// <summary>
	/// Phase is elapsed time over the current move's duration, clamped to 0..1. For example, 0.15 s
	/// into a 0.3 s move gives 0.5, which the non-linear curve turns into about 0.707.
	/// </summary>
	private void MoveChair()
	{
		Vector3 target = GetTargetWithHideOffset();

		if (transform.position == target)
		{
			return;
		}
		float phase = Mathf.Max(0f, Mathf.Min(1f, (Time.time - m_StartMoveTime) / GetCurrMoveDesc().Time));
		MoveChairPhase(phase, target);
	}
	/// <summary>
	/// Each queued move is applied at full phase in order, leaving the chair at the last
	/// destination plus the visibility offset.
	/// </summary>
	private void InstantMoveFinish()
	{
		while (m_MoveMap.Count > 0)
		{
			InitNextMovePoint();
			MoveChairPhase(1f, GetTargetWithHideOffset());
		}
	}
	/// <summary>
	/// Before any move is dequeued, a default non-linear MOVE_TIME move to m_Target is created so
	/// MoveChair always has a duration.
	/// </summary>
	private MoveDesc GetCurrMoveDesc()
	{
		if (m_CurrMoveDesc == null)
		{
			m_CurrMoveDesc = new MoveDesc(m_Target, MOVE_TIME, false);
		}
		return m_CurrMoveDesc;
	}
	private Vector3 GetTargetWithHideOffset()
	{
		return m_Target + new Vector3(0, 0, Offset);
	}
	private void MoveChairPhase(float _Phase, Vector3 _Target)
	{
		if (!GetCurrMoveDesc().Linear)
		{
			_Phase = Mathf.Sqrt(_Phase);
		}
		// Interpolation always starts from m_StartPos, so the result depends only on the phase and
		// not on the previous frame.
		transform.position = Vector3.Lerp(m_StartPos, _Target, _Phase);
		m_LastMoveOffset = transform.position - _Target;
		// Snapping within 0.01 lets the exact equality check in MoveChair stop further work.
		if (m_LastMoveOffset.magnitude < 0.01f)
		{
			transform.position = _Target;
		}

		if (m_PlayerPlaceCache != null)
		{
			m_PlayerPlaceCache.position = new Vector3(m_PlayerPlaceCache.position.x, m_PlayerPlaceCache.position.y, m_PlayerPlaceOriginalZ);
		}
	}
	/// <summary>
	/// Phase runs 0 to 1 over FADE_TIME and is inverted while hidden, so it serves directly as
	/// alpha; 0.1 s after Disappear it is 1 - 0.333 = 0.667. At either end the renderers follow
	/// IsVisible. In between they are forced on and their alpha is set.
	/// </summary>
	private void FadeChair()
	{
		float phase = Mathf.Max(0f, Mathf.Min(1f, (Time.time - m_StartFadeTime) / FADE_TIME));
		if (!IsVisible)
		{
			phase = 1f - phase;
		}
		if (phase == 0f || phase == 1f)
		{
			m_ChairRenderer.enabled = IsVisible;
			if (m_ShadowRenderer != null)
			{
				m_ShadowRenderer.enabled = IsVisible;
			}

			// Extin if chair already faded or faded in
			if ((phase == 0f && !IsVisible) || (phase == 1f && IsVisible))
			{
				IsFading = false;
			}

			// Show payout place when chair is preparing to hide
			if (!IsVisible)
			{
				// Whenever the hidden chair is not mid-fade, the payout place follows the
				// animator's payout position for this chair's Index.
				m_PayPlaceCache.transform.position = m_Roulette.ChipAnimator.GetOpponentsPayoutPlace(Index);
			}
		}
		else
		{
			if (!m_ChairRenderer.enabled)
			{
				m_ChairRenderer.enabled = true;
			}
			m_ChairRenderer.material.color = new Color(m_ChairRenderer.material.color.r,
				m_ChairRenderer.material.color.g,
				m_ChairRenderer.material.color.b,
				phase);
			if (m_Shadow != null)
			{
				if (!m_ShadowRenderer.enabled)
				{
					m_ShadowRenderer.enabled = true;
				}
				m_ShadowRenderer.material.color = new Color(m_ShadowRenderer.material.color.r,
					m_ShadowRenderer.material.color.g,
					m_ShadowRenderer.material.color.b,
					phase);
			}
			IsFading = true;
		}
	}
	/// <summary>
	/// ToArray keeps FIFO order, so the last element is the most recently queued destination.
	/// </summary>
	private Vector3 GetFinalPosTarget()
	{
		if (m_MoveMap == null || m_MoveMap.Count == 0)
		{
			return m_Target;
		}
		return m_MoveMap.ToArray()[m_MoveMap.Count - 1].Pos;
	}
}
