/*
 * Moves the table between three layouts, DEFAULT, ENLARGED and VOICE_LESS, by queueing target
 * states and sampling legacy Animation clips by hand each frame. The public *Func methods choose
 * which targets to queue from the current layout stored in Roulette.CurrAnimation, and Update
 * dequeues one target whenever nothing is playing. SwitchAnimationState builds an AnimationArg for
 * each of m_Tablo, m_TabloNum, m_TabloVoice and m_ChipTrack as the transition needs, with
 * direction, speed and start time. SampleAnimations advances each AnimationArg until it passes its
 * end or is static, then stops it. m_Playing stays true until the active list empties, which holds
 * back the queue and blocks EnlargeTableFunc.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Managers/TableAnimationManager")]
public class TableAnimationManager : MonoBehaviour
{
    public GameObject m_Tablo;
    public GameObject m_TabloNum;
    public GameObject m_TabloVoice;
    public GameObject m_HideVoiceButton;
    public GameObject m_ShowVoiceButton;
    public GameObject m_ChipTrack;

    /// <summary>
    /// Layouts the table can be in; Roulette.CurrAnimation holds the current one and m_StateList
    /// holds targets still to apply.
    /// </summary>
    public enum TableAnimationState
    {
        DEFAULT = 0,
        ENLARGED,
        VOICE_LESS
    }

    /// <summary>
    /// True from the moment SwitchAnimationState starts a set of clips until SampleAnimations
    /// removes the last of them; while it is true, Update leaves the queue alone.
    /// </summary>
    private bool m_Playing = false;
    private Roulette m_Roulette;

    /// <summary>
    /// Pending target states. Each one is applied against CurrAnimation as it stands when it is
    /// dequeued, not when it was queued, so a sequence such as ENLARGED, ENLARGED, DEFAULT plays as
    /// three separate steps.
    /// </summary>
    private Queue<TableAnimationState> m_StateList = new Queue<TableAnimationState>();
    /// <summary>
    /// Records currently being advanced; SwitchAnimationState clears and refills it, and
    /// SampleAnimations drains it.
    /// </summary>
    private List<AnimationArg> m_ActiveAnimationsList = new List<AnimationArg>();


    /// <summary>
    /// Per-actor playback record. CurTime is the clip time in seconds, clamped to 0..FinishTime
    /// whenever it is sampled, and the sign of SpeedScale sets the direction. Sampler, if set, is
    /// called after each sample with this record.
    /// </summary>
    public class AnimationArg
    {
        public GameObject Actor;
        public float CurTime = 0f;
        public float Delay = 0f;
        public float Offset = 0f;
        public float FinishTime = 0f;
        public float StartTime = 0f;
        public Action<AnimationArg> Sampler;
        public TableAnimationState PrevState;
        public float SpeedScale = 1f;
        public bool FirstFrame = true;
        public bool LastFrame = false;
        public float SampleTime = 0f;
        public bool Static = false;
        public float StaticPhase = 0f;

        /// <summary>
        /// Offset shifts the start along the direction of play. Example with a 2 s clip: forward
        /// with offset 0.1 starts at 0.1, backward with offset 0.1 starts at 1.9, and backward with
        /// offset 2 starts at 0, which ends the clip on its first active frame.
        /// </summary>
        public AnimationArg(GameObject _Actor, Action<AnimationArg> _Sampler, Roulette _Roulette, float _Delay, bool _PlayBack,
            float _Offset = 0.0f, float _SpeedScaleFactor = 1f)
        {
            Actor = _Actor;
            Sampler = _Sampler;
            Delay = _Delay;
            Offset = _Offset;

            AnimationState animationState = GetAnimationState(Actor);

            // _PlayBack flips the sign of the speed, and the factor sets its magnitude.
            SpeedScale = _PlayBack ? -1f * _SpeedScaleFactor : 1f * _SpeedScaleFactor;
            // The speed written to the AnimationState here is what SampleAnimation later uses to
            // advance CurTime.
            animationState.speed = SpeedScale;
            StartTime = SpeedScale > 0 ? (Offset) : 0.0f;
            FinishTime = animationState.length;
            CurTime = _PlayBack ? FinishTime : 0.0f;
            CurTime += SpeedScale * Offset;
            animationState.time = CurTime;
            PrevState = _Roulette.CurrAnimation;

            // The component is stopped after its time and speed are set; SampleAnimation either
            // starts it again or poses the actor directly from the clip.
            Actor.GetComponent<Animation>().Stop();
        }
    }

    /// <summary>
    /// Takes the first Roulette found in the scene; its CurrAnimation, config and table config are
    /// the shared state the methods below read and write.
    /// </summary>
    void Awake()
    {
        m_Roulette = (Roulette)FindObjectOfType(typeof(Roulette));
    }

    /// <summary>
    /// Running clips are sampled first, so when the last one finishes in this call the next queued
    /// state can start in the same frame.
    /// </summary>
    void Update()
    {

        SampleAnimations();
        if (m_StateList.Count == 0 || m_Playing)
        {
            return;
        }

        SwitchAnimationState(m_StateList.Dequeue());
    }

    /// <summary>
    /// Queues DEFAULT; when the table is already in DEFAULT this is the same-state step, which
    /// snaps the actors to their clip start.
    /// </summary>
    public void Init()
    {
        m_StateList.Enqueue(TableAnimationManager.TableAnimationState.DEFAULT);
    }

    /// <summary>
    /// Toggles between DEFAULT and an enlarged layout, and is ignored while clips are playing. From
    /// DEFAULT the target is ENLARGED when the config has a Voice, otherwise VOICE_LESS.
    /// </summary>
    public void EnlargeTableFunc()
    {
        if (m_Playing)
        {
            return;
        }

        TableAnimationManager.TableAnimationState currAnimation = m_Roulette.CurrAnimation;

        switch (currAnimation)
        {
            case TableAnimationManager.TableAnimationState.DEFAULT:
                if (m_Roulette.GetConfig().Voice != null)
                {
                    m_StateList.Enqueue(TableAnimationManager.TableAnimationState.ENLARGED);
                }
                else
                {
                    m_StateList.Enqueue(TableAnimationManager.TableAnimationState.VOICE_LESS);
                }
                break;
            case TableAnimationManager.TableAnimationState.ENLARGED:
                m_StateList.Enqueue(TableAnimationManager.TableAnimationState.DEFAULT);
                break;
            case TableAnimationManager.TableAnimationState.VOICE_LESS:
                if (m_Roulette.GetConfig().Voice != null)
                {
                    // Three steps: VOICE_LESS to ENLARGED plays back, the second ENLARGED is a
                    // same-state step that snaps the actors to the clip end, then ENLARGED to
                    // DEFAULT plays back to the start.
                    m_StateList.Enqueue(TableAnimationManager.TableAnimationState.ENLARGED);
                    m_StateList.Enqueue(TableAnimationManager.TableAnimationState.ENLARGED);
                    m_StateList.Enqueue(TableAnimationManager.TableAnimationState.DEFAULT);
                }
                else
                {
                    m_StateList.Enqueue(TableAnimationManager.TableAnimationState.DEFAULT);
                }
                break;
        }

    }

    /// <summary>
    /// Toggles between ENLARGED and VOICE_LESS and does nothing from DEFAULT. Unlike
    /// EnlargeTableFunc it queues even while clips are playing, and the queued targets wait until
    /// m_Playing clears.
    /// </summary>
    public void EnlargeVoiceFunc(UIEvent _Event)
    {
        TableAnimationManager.TableAnimationState currAnimation = m_Roulette.CurrAnimation;

        switch (currAnimation)
        {
            case TableAnimationManager.TableAnimationState.DEFAULT:
                break;
            case TableAnimationManager.TableAnimationState.ENLARGED:
                m_StateList.Enqueue(TableAnimationManager.TableAnimationState.VOICE_LESS);
                break;
            case TableAnimationManager.TableAnimationState.VOICE_LESS:
                // The second ENLARGED is a same-state step that snaps the actors to the end of
                // their clips after the transition.
                m_StateList.Enqueue(TableAnimationManager.TableAnimationState.ENLARGED);
                m_StateList.Enqueue(TableAnimationManager.TableAnimationState.ENLARGED);
                break;
        }
    }

    /// <summary>
    /// Acts only from DEFAULT. With a Voice config it passes through ENLARGED first, so the later
    /// step is ENLARGED to VOICE_LESS, which also plays m_TabloVoice; without one it goes straight
    /// to VOICE_LESS.
    /// </summary>
    public void DefaultToVoiceFunc()
    {
        TableAnimationManager.TableAnimationState currAnimation = m_Roulette.CurrAnimation;

        switch (currAnimation)
        {
            case TableAnimationManager.TableAnimationState.DEFAULT:
                if (m_Roulette.GetConfig().Voice != null)
                {
                    m_StateList.Enqueue(TableAnimationManager.TableAnimationState.ENLARGED);
                    m_StateList.Enqueue(TableAnimationManager.TableAnimationState.VOICE_LESS);
                }
                else
                {
                    m_StateList.Enqueue(TableAnimationManager.TableAnimationState.VOICE_LESS);
                }
                break;
        }
    }

    /// <summary>
    /// Tries a fixed list of state names in order and returns the first one present on the actor's
    /// Animation component, or null if none is there. Callers use the result without a null check.
    /// </summary>
    public static AnimationState GetAnimationState(GameObject _Actor)
    {
        Animation animation = _Actor.GetComponent<Animation>();
        AnimationState animationState = animation["Roulette_for-Engine_11_2"];

        if (animationState == null)
        {
            animationState = animation["Roulette_for-Engine_11_4"];
        }
        if (animationState == null)
        {
            animationState = animation["Roulette_for-Engine_12"];
        }
        if (animationState == null)
        {
            animationState = animation["Roulette_for-Engine_13"];
        }
        if (animationState == null)
        {
            animationState = animation["Take 001"];
        }
        return animationState;
    }

    /// <summary>
    /// Same name search as GetAnimationState, but it returns the clip, whose length and
    /// SampleAnimation the manager uses.
    /// </summary>
    public static AnimationClip GetAnimationClip(GameObject _Actor)
    {
        Animation component = _Actor.GetComponent<Animation>();
        AnimationClip animationClip = component.GetClip("Roulette_for-Engine_11_2");
        if (animationClip == null)
        {
            animationClip = component.GetClip("Roulette_for-Engine_11_4");
        }
        if (animationClip == null)
        {
            animationClip = component.GetClip("Roulette_for-Engine_12");
        }
        if (animationClip == null)
        {
            animationClip = component.GetClip("Roulette_for-Engine_13");
        }
        if (animationClip == null)
        {
            animationClip = component.GetClip("Take 001");
        }
        return animationClip;
    }

    /// <summary>
    /// Builds the clip records for one transition from CurrAnimation to _State. Each branch ends by
    /// setting CurrAnimation to _State, and after that no later branch's pair of conditions can
    /// match, so at most one branch runs. Pairs with no branch, such as VOICE_LESS to VOICE_LESS,
    /// leave animations null and change nothing.
    /// </summary>
    private void SwitchAnimationState(TableAnimationState _State)
    {
        AnimationArg[] animations = null;

        // Same-state case. PlayBack with an offset equal to the clip length starts each record at
        // time 0 moving backward, so it ends on its first step and leaves the actor posed at the
        // clip start. For the chip track, the factor 10 gives a start of minus nine times the
        // length, which SampleAnimation clamps to 0.
        if (m_Roulette.CurrAnimation == TableAnimationState.DEFAULT && _State == TableAnimationState.DEFAULT)
        {
            float tablo_length = GetAnimationClip(m_Tablo).length;
            float number_length = GetAnimationClip(m_TabloNum).length;
            float chip_track_length = GetAnimationClip(m_ChipTrack).length;
            AnimationArg tabloAnimationArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0f, true, tablo_length);
            AnimationArg tabloNumAnimationArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0f, true, number_length);
            AnimationArg chipAnimationArg = new AnimationArg(m_ChipTrack, null, m_Roulette, 0f, true, chip_track_length, 10f);
            animations = new AnimationArg[]{ tabloAnimationArg, tabloNumAnimationArg, chipAnimationArg };
            m_Roulette.CurrAnimation = _State;
        }

        // Mirror of the case above. Forward with an offset equal to the length starts at the clip
        // end (ten times the length for the chip track, clamped), so the actors end posed at the
        // clip end.
        if (m_Roulette.CurrAnimation == TableAnimationState.ENLARGED && _State == TableAnimationState.ENLARGED)
        {
            float tablo_length = GetAnimationClip(m_Tablo).length;
            float number_length = GetAnimationClip(m_TabloNum).length;
            float chip_track_length = GetAnimationClip(m_ChipTrack).length;
            AnimationArg tabloAnimationArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0f, false, tablo_length);
            AnimationArg tabloNumAnimationArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0f, false, number_length);
            AnimationArg chipAnimationArg = new AnimationArg(m_ChipTrack, null, m_Roulette, 0f, false, chip_track_length, 10f);
            animations = new AnimationArg[] { tabloAnimationArg, tabloNumAnimationArg, chipAnimationArg };
            m_Roulette.CurrAnimation = _State;
        }

        if (m_Roulette.CurrAnimation == TableAnimationState.DEFAULT && _State == TableAnimationState.ENLARGED)
        {
            AnimationArg tabloAnimationArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0f, false);
            AnimationArg tabloNumAnimationArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0f, false);
            AnimationArg chipAnimationArg = new AnimationArg(m_ChipTrack, null, m_Roulette, 0f, false, 0f, 10f);
            // SpeedScale becomes 100 while the AnimationState speed set in the constructor stays
            // 10. SampleAnimation advances by the state's speed, and SampleAnimations reads
            // SpeedScale only for its sign.
            chipAnimationArg.SpeedScale *= 10f;
            animations = new AnimationArg[] { tabloAnimationArg, tabloNumAnimationArg, chipAnimationArg };
            m_Roulette.CurrAnimation = _State;
        }

        if (m_Roulette.CurrAnimation == TableAnimationState.ENLARGED && _State == TableAnimationState.DEFAULT)
        {
            AnimationArg tabloAnimationArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0f, true);
            AnimationArg tabloNumAnimationArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0f, true);
            AnimationArg chipAnimationArg = new AnimationArg(m_ChipTrack, null, m_Roulette, 0f, true, 0f, 10f);
            chipAnimationArg.SpeedScale *= 10f;
            // Here m_TabloNum comes before m_Tablo; the copy loop below keeps array order, so this
            // sets the order in which the Samplers run each frame.
            animations = new AnimationArg[] { tabloNumAnimationArg, tabloAnimationArg, chipAnimationArg };
            m_Roulette.CurrAnimation = _State;
        }

        if (m_Roulette.CurrAnimation == TableAnimationState.DEFAULT && _State == TableAnimationState.VOICE_LESS)
        {
            // m_TabloVoice is animated only when the config has a Voice; otherwise it is left out
            // of the array rather than added as null.
            AnimationArg tabloVoiceAnimationArg = null; 
            if (m_Roulette.GetConfig().Voice != null)
            {
                tabloVoiceAnimationArg = new AnimationArg(m_TabloVoice, m_TabloVoice.GetComponent<TabloVoice>().SampleAnimation, m_Roulette, 0f, false);
            }
            AnimationArg tabloAnimationArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0f, false);
            AnimationArg tabloNumAnimationArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0f, false);
            if (m_Roulette.GetConfig().Voice != null)
            {
                animations = new AnimationArg[] { tabloAnimationArg, tabloVoiceAnimationArg, tabloNumAnimationArg };
            }
            else
            {
                animations = new AnimationArg[] { tabloAnimationArg, tabloNumAnimationArg };
            }

            m_Roulette.CurrAnimation = _State;
        }

        if (m_Roulette.CurrAnimation == TableAnimationState.ENLARGED && _State == TableAnimationState.VOICE_LESS)
        {
            AnimationArg tabloVoiceAnimationArg = null;
            if (m_Roulette.GetConfig().Voice != null)
            {
                // The 0.1 s offset starts these clips 0.1 s in instead of at 0, and m_Tablo is not
                // animated in this step.
                tabloVoiceAnimationArg = new AnimationArg(m_TabloVoice, m_TabloVoice.GetComponent<TabloVoice>().SampleAnimation, m_Roulette, 0f, false, 0.1f);
            }
            AnimationArg tabloNumAnimationArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0f, false, 0.1f);
            if (m_Roulette.GetConfig().Voice != null)
            {
                animations = new AnimationArg[] { tabloVoiceAnimationArg, tabloNumAnimationArg };
            }
            else
            {
                animations = new AnimationArg[] { tabloNumAnimationArg };
            }

            m_Roulette.CurrAnimation = _State;
        }
        if (m_Roulette.CurrAnimation == TableAnimationState.VOICE_LESS && _State == TableAnimationState.ENLARGED)
        {
            AnimationArg tabloVoiceAnimationArg = null;
            if (m_Roulette.GetConfig().Voice != null)
            {
                // Reverse of the step above: each clip plays backward from 0.1 s before its end.
                tabloVoiceAnimationArg = new AnimationArg(m_TabloVoice, m_TabloVoice.GetComponent<TabloVoice>().SampleAnimation, m_Roulette, 0f, true, 0.1f);
            }
            AnimationArg tabloNumAnimationArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0f, true, 0.1f);
            if (m_Roulette.GetConfig().Voice != null)
            {
                animations = new AnimationArg[] { tabloNumAnimationArg, tabloVoiceAnimationArg };
            }
            else
            {
                animations = new AnimationArg[] { tabloNumAnimationArg };
            }

            m_Roulette.CurrAnimation = _State;
        }

        if (m_Roulette.CurrAnimation == TableAnimationState.VOICE_LESS && _State == TableAnimationState.DEFAULT)
        {
            AnimationArg tabloVoiceAnimationArg = null;
            if (m_Roulette.GetConfig().Voice != null)
            {
                tabloVoiceAnimationArg = new AnimationArg(m_TabloVoice, m_TabloVoice.GetComponent<TabloVoice>().SampleAnimation, m_Roulette, 0f, true);
            }
            AnimationArg tabloAnimationArg = new AnimationArg(m_Tablo, m_Tablo.GetComponent<Tablo>().SampleAnimation, m_Roulette, 0f, true);
            AnimationArg tabloNumAnimationArg = new AnimationArg(m_TabloNum, m_TabloNum.GetComponent<TabloNum>().SampleAnimation, m_Roulette, 0f, true);
            if (m_Roulette.GetConfig().Voice != null)
            {
                animations = new AnimationArg[] { tabloAnimationArg, tabloNumAnimationArg, tabloVoiceAnimationArg };
            }
            else
            {
                animations = new AnimationArg[] { tabloAnimationArg, tabloNumAnimationArg };
            }

            m_Roulette.CurrAnimation = _State;
        }

        // Common start for any transition: it marks the manager as playing, drops the previous
        // records and poses each new actor at its starting time.
        if (animations != null)
        {
            m_Playing = true;
            m_Roulette.CurrAnimation = _State;

            m_ActiveAnimationsList.Clear();

            // Copies the records in array order and applies the per-actor Static settings from the
            // active table config; a record whose actor is none of the four fields is dropped.
            var staff = new List<AnimationArg>();
            foreach (AnimationArg arg in animations)
            {
                if (arg.Actor == m_Tablo)
                {
                    if (m_Roulette.TableConfig.ActiveConfig.TabloConfig.Static)
                    {
                        // A static record is shown at StaticPhase times the clip length and is
                        // removed after its first sampled frame. Example: phase 0.5 with a 2 s
                        // clip poses the actor at 1 s.
                        arg.Static = true;
                        arg.StaticPhase = m_Roulette.TableConfig.ActiveConfig.TabloConfig.AnimationPhase;
                    }

                    staff.Add(arg);
                }
                if (arg.Actor == m_TabloNum)
                {
                    if (m_Roulette.TableConfig.ActiveConfig.NumConfig.Static)
                    {
                        arg.Static = true;
                        arg.StaticPhase = m_Roulette.TableConfig.ActiveConfig.NumConfig.AnimationPhase;
                    }
                    staff.Add(arg);
                }
                if (arg.Actor == m_TabloVoice)
                {
                    if (m_Roulette.TableConfig.ActiveConfig.VoiceConfig.Static)
                    {
                        arg.Static = true;
                        arg.StaticPhase = m_Roulette.TableConfig.ActiveConfig.VoiceConfig.AnimationPhase;
                    }
                    staff.Add(arg);
                }

                if (arg.Actor == m_ChipTrack)
                {
                    staff.Add(arg);
                }

            }

            foreach (AnimationArg s in staff)
            {
                m_ActiveAnimationsList.Add(s);
                // A zero-delta sample poses the actor at its start time and calls its Sampler at
                // once, without waiting for the next Update.
                SampleAnimation(s, 0.0f, true);
            }
        }
    }

    /// <summary>
    /// Advances every active record by one frame. It loops over a copy because finished records are
    /// removed from m_ActiveAnimationsList inside the loop.
    /// </summary>
    private void SampleAnimations()
    {
        List<AnimationArg> list = new List<AnimationArg>(m_ActiveAnimationsList);
        foreach (AnimationArg a in list)
        {
            float dt = Time.deltaTime;

            a.SampleTime += dt;

            // A non-zero Delay holds the record back until that many seconds of SampleTime have
            // passed; Delay is then zeroed so the check is skipped afterwards.
            if (a.Delay != 0f && a.SampleTime < a.Delay)
            {
                continue;
            }

            a.Delay = 0f;

            // The first active frame is sampled once with no advance, so the actor is posed at its
            // start before time moves.
            if (a.FirstFrame)
            {
                SampleAnimation(a, 0.0f, true);
                a.FirstFrame = false;
            }

            SampleAnimation(a, dt);

            // Finished once CurTime has moved past the end in the direction of play: at or beyond
            // FinishTime going forward, at or below 0 going backward. Example: a 1 s clip at speed
            // 1 with CurTime 0.98 and dt 0.03 reaches 1.01 and ends.
            a.LastFrame = (a.CurTime >= a.FinishTime && a.SpeedScale > 0.0f ||
                        (a.CurTime <= 0.0f && a.SpeedScale < 0.0f));

            if (a.LastFrame || a.Static)
            {
                // The final zero-delta sample clamps CurTime back into range, so the actor rests
                // exactly on the end frame, or on the start frame when going backward, before the
                // component is stopped.
                SampleAnimation(a, 0.0f, true);

                m_ActiveAnimationsList.Remove(a);
                a.Actor.GetComponent<Animation>().Stop();

                // Clearing m_Playing here lets Update dequeue the next target in the same call.
                if (m_ActiveAnimationsList.Count == 0)
                {
                    m_Playing = false;
                }
                continue;
            }
        }
    }

    /// <summary>
    /// Poses one actor at CurTime, then advances CurTime by the AnimationState speed times
    /// _DeltaTime. With _Sample false it only sets the state time and makes sure the component is
    /// playing; with _Sample true it poses the object directly from the clip. Clamping happens
    /// before the advance, so CurTime may leave the range afterwards, and SampleAnimations uses
    /// that to detect the end.
    /// </summary>
    private void SampleAnimation(AnimationArg _Arg, float _DeltaTime, bool _Sample = false)
    {
        AnimationState animationState = GetAnimationState(_Arg.Actor);
        Animation animation = _Arg.Actor.GetComponent<Animation>();

        if (_Arg.CurTime > _Arg.FinishTime)
        {
            _Arg.CurTime = _Arg.FinishTime;
        }

        if (_Arg.CurTime < 0.0f)
        {
            _Arg.CurTime = 0.0f;
        }

        if (_Arg.Static)
        {
            // Uses the component's default clip length, not the clip found by name, and pins
            // start, current and finish time to the same point.
            float t = _Arg.StaticPhase * animation.clip.length;
            _Arg.CurTime = t;
            _Arg.FinishTime = t;
            _Arg.StartTime = t;
        }
            animationState.time = _Arg.CurTime;

        if (!_Sample)
        {
            if (!animation.isPlaying)
            {
                animation.Play();
            }
        }
        else
        {
            GetAnimationClip(_Arg.Actor).SampleAnimation(_Arg.Actor, _Arg.CurTime);
        }

        if (_Arg.Sampler != null)
        {
            _Arg.Sampler(_Arg);
        }

        _Arg.CurTime += animationState.speed * _DeltaTime;
    }
}
