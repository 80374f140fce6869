/*
 * Plays UI animation clips on this node's child hierarchy, one clip at a time from a queue. Each
 * clip is wrapped in a UIAnimationClipExecute. That object matches the clip's curve paths to child
 * transforms when first needed, measures elapsed time from Time.time and fires its start and
 * finish callbacks once each. Play and PlayQueued enqueue an executor and call Update. Update
 * reads Current, which moves to the next queued clip once the active one has finished, and samples
 * it. While more clips wait, the active clip is told to stop after its current loop so that a
 * looping clip gives way to the next.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class for description of animator.
/// </summary>
public class UIAnimator : UINode
{
    /// <summary>
    /// Node animation binding description.
    /// </summary>
    public struct NodeAnimationBinding
    {
        /// <summary>
        /// Child transform that the curves drive; SampleAt skips the binding when this is null.
        /// </summary>
        private Transform m_Transform;
        /// <summary>
        /// The list held under this transform's path in the clip's Curves; the reference is stored,
        /// not a copy of the list.
        /// </summary>
        private List<AnimationCurveInfo> m_Curves;
        private UINode m_Node;
        
        /// <summary>
        /// Constructor for node animation bnding.
        /// </summary>
        /// <param name="_Transform">Transform.</param>
        /// <param name="_Curves">Animation curves.</param>
        public NodeAnimationBinding(Transform _Transform, List<AnimationCurveInfo> _Curves)
        {
            m_Transform = _Transform;
            m_Curves = _Curves;
            m_Node = null;
        }

        /// <summary>
        /// Gets the transform.
        /// </summary>
        /// <value>The transform.</value>
        public Transform Transform
        {
            get { return m_Transform; }
        }

        /// <summary>
        /// Gets the curves.
        /// </summary>
        /// <value>The curves.</value>
        public List<AnimationCurveInfo> Curves
        {
            get { return m_Curves; }
        }

        /// <summary>
        /// Gets the node.
        /// </summary>
        /// <value>The node.</value>
        public UINode Node
        {
            get
            {
                // GetComponent runs only while the cache is unset. NodeAnimationBinding is a
                // struct, so the cached value stays in whichever copy made the read.
                if(m_Node.IsNULL())
                {
                    m_Node = Transform.GetComponent<UINode>();
                }
                return m_Node;
            }
        }
    }

    /// <summary>
    /// Runtime state for one clip on one root: start time, started and finished flags, optional
    /// callbacks, and the bindings built from the clip's curve paths.
    /// </summary>
    private class UIAnimationClipExecute
    {
        private bool m_Started = false;
        private bool m_Finished = false;
        /// <summary>
        /// When set, a looping clip finishes the next time it passes Lenght instead of restarting;
        /// Update sets it while other clips are queued.
        /// </summary>
        private bool m_StopAfterLoop = false;

        /// <summary>
        /// Time.time at which the current pass began; it is reset on each loop so elapsed time
        /// starts again from zero.
        /// </summary>
        float m_StartTime = 0f;
        private List<NodeAnimationBinding> m_Bindings;
        private UINode m_Root;
        private UIAnimationClip m_Clip;
        private System.Action m_OnFinish;
        private System.Action m_OnStart;

        public UIAnimationClipExecute(UIAnimationClip _Clip, UINode _Root, System.Action _OnStart = null, System.Action _OnFinish = null)
        {
            m_Clip = _Clip;
            m_Root = _Root;
            m_OnFinish = _OnFinish;
            m_OnStart = _OnStart;
        }

        public List<NodeAnimationBinding> Bindings
        {
            get
            {
                // Bindings are built once, on first access, by walking the root's hierarchy, so
                // children added later get no binding. A null root gives an empty list, and
                // sampling then does nothing.
                if(m_Bindings == null)
                {
                    m_Bindings = new List<NodeAnimationBinding>();
                    if (m_Root.IsNotNULL())
                    {
                        BuildBindings(m_Root.transform, string.Empty);
                    }
                }
                return m_Bindings;
            }
        }

        public bool StopAfterLoop
        {
            get
            {
                return m_StopAfterLoop;
            }

            set
            {
                m_StopAfterLoop = value;
            }
        }

        public float DeltaTime
        {
            get
            {
                // Elapsed seconds of the current pass, measured with Time.time, so it follows
                // Unity's scaled game time.
                return Time.time - m_StartTime;
            }
        }

        public bool Finished
        {
            get
            {
                return m_Finished;
            }
        }

        public void Start()
        {
            // Repeat calls do nothing, so the start time is set and OnStart fires only once.
            if (m_Started)
            {
                return;
            }

            m_StartTime = Time.time;
            m_Started = true;

            if (m_OnStart != null)
            {
                m_OnStart();
            }
        }

        public void Finish()
        {
            // OnFinish fires at most once, whether the clip ends by playing past its length or
            // through StopAll.
            if (m_Finished)
            {
                return;
            }

            m_Finished = true;

            if (m_OnFinish != null)
            {
                m_OnFinish();
            }
        }

        /// <summary>
        /// Poses each bound transform at the given time without touching timing, flags or
        /// callbacks, which is why the animator's one-off Sample can use it.
        /// </summary>
        public void SampleAt(float _Time)
        {
            for(int i = 0; i < Bindings.Count; i++)
            {
                NodeAnimationBinding binding = Bindings[i];

                if (binding.Transform == null)
                {
                    continue;
                }

                AnimatorUtillity.Sample(binding, _Time);
            }
        }

        public void Sample()
        {
            bool finish = false;

            // The first Sample starts the clip, so its start time is the frame on which it is
            // first sampled.
            if (m_Started == false)
            {
                Start();
            }

            float deltaTime = DeltaTime;
            // Past the end, for example Lenght 2 and elapsed 2.3: a looping clip without
            // StopAfterLoop restarts its timer and samples near 0, dropping the 0.3 overshoot;
            // otherwise time is clamped to 2 and the clip finishes after that last pose.
            if(deltaTime > m_Clip.Lenght)
            {
                if (m_Clip.Looping && !m_StopAfterLoop)
                {
                    m_StartTime = Time.time;
                    deltaTime = DeltaTime;
                }
                else
                {
                    deltaTime = m_Clip.Lenght;
                    finish = true;
                }
            }

            SampleAt(deltaTime);

            // Finish follows SampleAt, so the final pose is applied before OnFinish runs and
            // before Current moves on.
            if(finish)
            {
                Finish();
            }
        }

        /// <summary>
        /// Depth-first walk that adds a binding for each transform whose path is a key in the
        /// clip's Curves. The root's path is empty and child names are joined with '/', so root
        /// &gt; Panel &gt; Icon gives "Panel/Icon". Children of a transform that has no curves are
        /// still visited.
        /// </summary>
        private void BuildBindings(Transform _Transform, string _Path)
        {
            if(_Transform == null)
            {
                return;
            }

            List<AnimationCurveInfo> curves;
            if(m_Clip.Curves.TryGetValue(_Path, out curves))
            {
                m_Bindings.Add(new NodeAnimationBinding(_Transform, curves));
            }

            for(int i = 0; i < _Transform.childCount; i++)
            {
                Transform tiChild = _Transform.GetChild(i);

                BuildBindings(tiChild, string.IsNullOrEmpty(_Path) ? tiChild.name : _Path + "/" + tiChild.name);
            }
        }
    }

    /// <summary>
    /// Clips waiting to run, in call order; the head is taken only when the active executor is null
    /// or finished.
    /// </summary>
    private Queue<UIAnimationClipExecute> m_ClipQueue = new Queue<UIAnimationClipExecute>();
    /// <summary>
    /// Active executor, or null when nothing plays; only the Current getter replaces it.
    /// </summary>
    private UIAnimationClipExecute m_Execute = null;

    private float m_StartTime = 0f;

    /// <summary>
    /// Call to create animator.
    /// </summary>
    /// <param name="_Group">Group.</param>
    /// <param name="_ID">String ID.</param>
    /// <param name="_Rect">Rectignle.</param>
    /// <returns>Animator.</returns>
	public static UIAnimator Create(UINode _Group, string _ID, Rect _Rect)
    {
        UIAnimator animator = UITools.CreateObject<UIAnimator>(_Group, _ID);
        animator.Create(_Rect);

        return animator;
    }

    private UIAnimationClipExecute Current
    {
        get
        {
            // Moves on when the active executor has finished, or when it is null and clips wait. A
            // finished active clip with an empty queue gives null; a running clip with clips
            // queued is kept. Each read can change m_Execute.
            if ((m_ClipQueue.Count > 0 && (m_Execute == null || m_Execute.Finished == true)) || (m_Execute != null &&  m_Execute.Finished == true)) 
            {
                if (m_ClipQueue.Count > 0 )
                {
                    m_Execute = m_ClipQueue.Dequeue();
                }
                else
                {
                    m_Execute = null;
                }
            }

            return m_Execute;
        }
    }

    /// <summary>
    /// Call to play animation queued.
    /// </summary>
    /// <param name="_Clip">Animation clip information.</param>
    /// <param name="_OnStart">On start callback.</param>
    /// <param name="_OnFinish">On finish callback.</param>
    public void PlayQueued(UIAnimationClip _Clip, System.Action _OnStart = null, System.Action _OnFinish = null)
    {
        if(_Clip == null)
        {
            Print.LogError("Animation clip is null.");
            return;
        }

        // Checked before enqueueing: Update runs at once only when nothing is active, which
        // dequeues this clip and samples its first frame. Otherwise the clip waits, and the next
        // Update tells the active clip to stop after its loop.
        bool dirty = Current == null;
        m_ClipQueue.Enqueue(new UIAnimationClipExecute(_Clip, this, _OnStart, _OnFinish));

        if(dirty)
        {
            Update();
        }
    }

    /// <summary>
    /// Call to play animation.
    /// </summary>
    /// <param name="_Clip">Animation clip information.</param>
    /// <param name="_OnStart">On start callback.</param>
    /// <param name="_OnFinish">On finish callback.</param>
    public void Play(UIAnimationClip _Clip, System.Action _OnStart = null, System.Action _OnFinish = null)
    {
        if (_Clip == null)
        {
            Print.LogError("Animation clip is null.");
            return;
        }

        // StopAll empties the queue and finishes the active clip, firing its OnFinish, so the next
        // Current read dequeues the new clip at once.
        StopAll();
        m_ClipQueue.Enqueue(new UIAnimationClipExecute(_Clip, this, _OnStart, _OnFinish));
        Update();
    }
    /// <summary>
    /// Call to sample animation.
    /// </summary>
    /// <param name="_Clip">Animation clip information.</param>
    /// <param name="_Time">Time.</param>
    public void Sample(UIAnimationClip _Clip, float _Time)
    {
        if (_Clip == null)
        {
            Print.LogError("Animation clip is null.");
            return;
        }

        // Clamped to the clip: -1 becomes 0, and Lenght + 1 becomes Lenght.
        _Time = Mathf.Clamp(_Time, 0f, _Clip.Lenght);

        StopAll();

        // A throwaway executor: it builds its own bindings, poses the hierarchy once and is never
        // queued, so no callbacks fire.
        UIAnimationClipExecute clip = new UIAnimationClipExecute(_Clip, this);
        clip.SampleAt(_Time);
    }
    /// <summary>
    /// Call to clear queue.
    /// </summary>
    public void ClearQueue()
    {
        // Waiting clips are dropped without their callbacks; the active clip keeps playing.
        m_ClipQueue.Clear();
    }
    /// <summary>
    /// Call to stop all.
    /// </summary>
    public void StopAll()
    {
        ClearQueue();

        if (m_Execute != null)
        {
            // Only the active clip's OnFinish fires; the cleared clips never start.
            m_Execute.Finish();
        }
    }
    /// <summary>
    /// Updates animation.
    /// </summary>
    private void Update()
    {
        if(Current != null)
        {
            // While clips are waiting, the active clip stops at the end of its current loop
            // instead of restarting, so the queue can advance.
            if (m_ClipQueue.Count > 0)
            {
                Current.StopAfterLoop = true;
            }

            // This second read of Current returns the same executor, because the one returned
            // above is unfinished.
            Current.Sample();
        }
    }
}
