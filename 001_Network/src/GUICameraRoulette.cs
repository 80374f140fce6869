/*
 * Moves a roulette camera between view modes through a state graph whose edges play camera
 * animation clips. Awake builds the graph. Transition edges scrub a clip forward or backward over
 * frame time between two modes. ViewPoint self-edges pose the camera at a fixed phase of a clip.
 * Clip names are chosen through delegates when a move starts, joining the active table config's
 * camera prefix with a multiplayer, singleplayer or spectate clip name. Each sample publishes the
 * phase, the source and target modes and the clip length, then raises SampleAnimation.
 */
using System;
using UnityEngine;

[AddComponentMenu("GUI/Scripts/CameraRoulette")]
public class GUICameraRoulette : GUICamera
{
	public enum ViewModeRoulette
	{
		None,
		Perspective,
		Spectate,
		Spin,
		Orthogonal
	}

	/// <summary>
	/// An edge between two different modes that plays its clip over time. IsBackward(_Target)
	/// selects reverse playback.
	/// </summary>
	protected class Transition : FSMTransition
	{
		private GUICameraRoulette m_Camera;
		private Func<string> m_Request;
		private string m_Animation;

		public Transition(ViewModeRoulette _From, ViewModeRoulette _To, GUICameraRoulette _Camera, Func<string> _Request)
			: base(_From, _To)
		{
			m_Camera = _Camera;
			m_Request = _Request;
		}

        public override void OnStart(Enum _Target)
        {
            base.OnStart(_Target);
            // The clip name is requested again on every start, so it follows the current table
            // config and session. OnUpdate reuses the stored name.
            m_Animation = m_Request();
            
            AnimationState state = m_Camera.Animation[m_Animation];
            if (state != null)
            {
                // Reverse playback starts at the clip's end, so stepping toward zero mirrors the
                // forward path.
                if (IsBackward(_Target))
                    state.time = state.length;
                else
                    state.time = 0;
                
                m_Camera.SampleTransition(this, state, m_Camera.Animation.GetClip(m_Animation));
            }
        }

        /// <summary>
        /// Returns true once the move has finished. A clip that cannot be found ends the move at
        /// once.
        /// </summary>
        public override bool OnUpdate(Enum _Target)
        {
            AnimationState state = m_Camera.Animation[m_Animation];
            if (state == null)
                return true;
            if (IsBackward(_Target))
                state.time -= Time.deltaTime;
            else
                state.time += Time.deltaTime;
            
            // Done is computed before clamping, so the last frame is still sampled exactly at 0 or
            // at the clip length. For example, a 2 s clip at 1.98 plus a 0.05 s frame reaches
            // 2.03, so Done is true and the pose is sampled at 2.0.
            bool Done = state.time < 0 || state.time > state.length;
            state.time = Mathf.Clamp(state.time, 0, state.length);
            
            m_Camera.SampleTransition(this, state, m_Camera.Animation.GetClip(m_Animation));
            return Done;
        }
	}

	/// <summary>
	/// A self-edge on one mode that samples a single frame at m_Phase times the clip length. Phase
	/// 1 poses the camera at the clip's end and phase 0 at its start.
	/// </summary>
	protected class ViewPoint : FSMTransition
	{
		private GUICameraRoulette m_Camera;
		private Func<string> m_Request;
		private float m_Phase = 1;

		public ViewPoint(Enum _State, GUICameraRoulette _Camera, float _Phase, Func<string> _Request)
			: base(_State, _State)
		{
			m_Camera = _Camera;
			m_Request = _Request;

			m_Phase = _Phase;
		}

		public override void OnStart(Enum _Target)
		{
			base.OnStart(_Target);

			string Animation = m_Request();
			AnimationState state = m_Camera.Animation[Animation];
			if (state != null)
			{
				m_Camera.SampleViewPoint(this, state, m_Camera.Animation.GetClip(Animation), m_Phase * state.length);
			}
		}
	}

    public float AnimationPhase { get; private set; }
    public Enum ViewModeFrom { get; private set; }
    public Enum ViewModeTo { get; private set; }
    public float AnimationDuration { get; private set; }

    /// <summary>
    /// HD builds enable the Spectate mode. Other builds instead choose between multiplayer and
    /// singleplayer camera clips.
    /// </summary>
    private static bool SpecialSingleplayer { get { return ! AppConfig.IS_HD; } }
    private static bool SpecialSpectate { get { return AppConfig.IS_HD; } }

    protected virtual void OnSampleAnimation() { if (SampleAnimation != null) SampleAnimation(); }

    protected void SampleTransition(Transition _Transition, AnimationState _State, AnimationClip _Clip)
    {
        _Clip.SampleAnimation(gameObject, _State.time);

        // The phase is normalised to 0..1 of the clip. SampleViewPoint does not set it, so after a
        // ViewPoint it keeps the last transition's value.
        AnimationPhase = _State.time / _Clip.length;
        ViewModeFrom = _Transition.SrcState;
        ViewModeTo = _Transition.DstState;
        AnimationDuration = _Clip.length;
        OnSampleAnimation();
    }

    protected void SampleViewPoint(ViewPoint _View, AnimationState _Statem, AnimationClip _Clip, float _Time)
	{
		_Clip.SampleAnimation(gameObject, _Time);

		ViewModeFrom = _View.SrcState;
        ViewModeTo = _View.DstState;
		AnimationDuration = _Clip.length;
        OnSampleAnimation();
	}

    protected override void Awake()
    {
        base.Awake();
        
        m_Roulette = FindObjectOfType<Roulette>();

        // Perspective is linked to Orthogonal and to Spin with CreateDoubleLine. Each edge uses
        // the multiplayer or singleplayer variant of its clip.
        m_FSMGraph.CreateDoubleLine(new Transition(ViewModeRoulette.Perspective, ViewModeRoulette.Orthogonal, this, delegate()
		{
			return UseMultiplayCamera(m_Roulette) ?
				ConvertAnimation(m_Roulette, "ViewMultiplayer-Top") :
				ConvertAnimation(m_Roulette, "ViewSingleplayer-Top");
        }));

        m_FSMGraph.CreateDoubleLine(new Transition(ViewModeRoulette.Perspective, ViewModeRoulette.Spin, this, delegate()
		{
			return UseMultiplayCamera(m_Roulette) ?
				ConvertAnimation(m_Roulette, "ViewMultiplayer-Game") :
				ConvertAnimation(m_Roulette, "ViewSingleplayer-Game");
        }));

		// Orthogonal to Spin is added only through CreateSingleLine and always uses Top-Game,
		// whatever the multiplayer state.
		m_FSMGraph.CreateSingleLine(new Transition(ViewModeRoulette.Orthogonal, ViewModeRoulette.Spin, this, delegate()
		{
			return ConvertAnimation(m_Roulette, "Top-Game");;
		} ), false);

        // Spectate edges are added only in HD builds, which matches SwitchToView refusing Spectate
        // in other builds.
        if (SpecialSpectate)
		{
            m_FSMGraph.CreateDoubleLine(new Transition(ViewModeRoulette.Spectate, ViewModeRoulette.Perspective, this, delegate()
			{
				return ConvertAnimation(m_Roulette, "Spec-ViewMultiplayer");
			} ) );
	
	        m_FSMGraph.CreateDoubleLine(new Transition(ViewModeRoulette.Orthogonal, ViewModeRoulette.Spectate, this, delegate()
			{
			    return ConvertAnimation(m_Roulette, "Top-Spec");
			}));
			
	        m_FSMGraph.CreateDoubleLine(new Transition(ViewModeRoulette.Spectate, ViewModeRoulette.Spin, this, delegate()
			{
				return ConvertAnimation(m_Roulette, "Spec-Game");
		    }));
		}

		// These poses place the camera directly in a mode. Orthogonal sits at the end of the Top
		// clip, Perspective at the start of the Game clip, Spin at the end of the Game clip, and
		// Spectate at the start of Spec-Game.
		m_FSMGraph.CreateSingleLine(new ViewPoint(ViewModeRoulette.Orthogonal, this, 1, delegate()
		{
			return UseMultiplayCamera(m_Roulette) ?
				ConvertAnimation(m_Roulette, "ViewMultiplayer-Top") :
				ConvertAnimation(m_Roulette, "ViewSingleplayer-Top");
		} ), false);

		m_FSMGraph.CreateSingleLine(new ViewPoint(ViewModeRoulette.Perspective, this, 0, delegate()
		{
			return UseMultiplayCamera(m_Roulette) ?
				ConvertAnimation(m_Roulette, "ViewMultiplayer-Game") :
				ConvertAnimation(m_Roulette, "ViewSingleplayer-Game");
		} ), false);

		m_FSMGraph.CreateSingleLine(new ViewPoint(ViewModeRoulette.Spin, this, 1, delegate()
		{
			return UseMultiplayCamera(m_Roulette) ?
				ConvertAnimation(m_Roulette, "ViewMultiplayer-Game") :
				ConvertAnimation(m_Roulette, "ViewSingleplayer-Game");
		} ), false);

        m_FSMGraph.CreateSingleLine(new ViewPoint(ViewModeRoulette.Spectate, this, 0, delegate()
         {
            return ConvertAnimation(m_Roulette, "Spec-Game");
        }), false);

        // The graph starts in Perspective. The handlers below are attached after Init, so any
        // event that Init itself raises is not forwarded.
        m_FSMGraph.Init(ViewModeRoulette.Perspective);

		m_FSMGraph.OnStartChangeState += delegate(Enum _State)
        {
			OnStartChangeView( (ViewModeRoulette) _State );
		};

		m_FSMGraph.OnFinishChangeState += delegate(Enum _State)
        {
			OnFinishChangeView((ViewModeRoulette)_State);
		};
    }

	/// <summary>
	/// The state graph is advanced here once per frame.
	/// </summary>
	void Update()
	{
		m_FSMGraph.Update();
	}
	
    /// <summary>
    /// Relies on m_Roulette from Awake and on a session being present. When it is called with no
    /// session, the property access throws.
    /// </summary>
    public void Init()
    {
        if (m_Roulette.Session.Spectate)
        {
            SwitchToView(ViewModeRoulette.Spectate);
        }
    }

	public void SwitchToView(ViewModeRoulette _Mode)
	{
        if (_Mode == ViewModeRoulette.Spectate && ! SpecialSpectate)
            return;

        // While a session is being spectated in an HD build, every request other than Spectate is
        // dropped. For example, SwitchToView(Spin) during spectating does nothing.
        bool SkipSpectate = SpecialSpectate && _Mode != ViewModeRoulette.Spectate && m_Roulette.Session.Spectate;
        if (! SkipSpectate)
            m_FSMGraph.Goto(_Mode);
    }

    public override bool IsStartedMove { get { return m_FSMGraph.IsChanging; } }
    /// <summary>
    /// Reports the destination mode, or None when the graph has no destination.
    /// </summary>
    public Enum Mode { get { return m_FSMGraph != null && m_FSMGraph.DestState != null ? m_FSMGraph.DestState : ViewModeRoulette.None; } }

    public event System.Action SampleAnimation;

    private Roulette m_Roulette;
	private Animation m_Animation;
    public Animation Animation
    {
        get
        {
            if(m_Animation == null)
            {
                m_Animation = GetComponent<Animation>();
            }
            return m_Animation;
        }
    }

    private FSMGraph m_FSMGraph = new FSMGraph();

    private static string ConvertAnimation(Roulette _Roulette, string _Animation)
    {
        // With no active config the name is empty. Otherwise the prefix is prepended, so a prefix
        // P with "Top-Game" gives P + "Top-Game".
        return _Roulette.TableConfig.ActiveConfig != null ? _Roulette.TableConfig.ActiveConfig.CameraAnimationPrefix + _Animation : String.Empty;
    }

    private static bool UseMultiplayCamera(Roulette _Roulette)
    {
        if (SpecialSingleplayer)
        {
            // Non-HD builds use multiplayer clips for non-single sessions, for spectating, and
            // when there is no session. HD builds always use them.
            return _Roulette.Session != null ? !_Roulette.Session.IsSingle || _Roulette.Session.Spectate : true;
        }
        return true;
    }
}
