/*
 * Plays an AnimationClip on a hidden child object and hands each sampled transform to a callback,
 * so a caller can follow the clip's motion. AttachSampler adds the component and stores its
 * settings. Start creates the child and takes the first sample. Update then samples by the time
 * elapsed since Start, and Stop jumps to the end and removes the component. When the clip length
 * is reached, Done turns true and the child is destroyed.
 */
using UnityEngine;

public class AnimationSampler : MonoBehaviour
{
    public delegate void TransformSampleCallback(Transform _CurrPos);
    TransformSampleCallback m_TransformCallback;
    float m_StartTime;
    GameObject _Sampler;
    AnimationClip m_Clip;
    bool m_Done;
    bool m_Reverse;
    bool m_Instant;
    bool m_Started;

    public static AnimationSampler AttachSampler(Transform _Parent, TransformSampleCallback _Callback, AnimationClip _Clip, bool _Reverse = false, bool _Instant = false)
    {
        AnimationSampler sampler = _Parent.gameObject.AddComponent<AnimationSampler>();
        sampler.m_TransformCallback = _Callback;
        sampler.m_Clip = _Clip;
        sampler.m_Reverse = _Reverse;
        sampler.m_Instant = _Instant;

        return sampler;
    }

    public bool Done
    {
        get { return m_Done; }
    }

    private void Update()
    {
        float dt = Time.time - m_StartTime;
        InnerUpdate(dt);
    }

    public void Start()
    {
        if (m_Started)
        {
            return;
        }

        m_Started = true;
        m_StartTime = Time.time;

        _Sampler = new GameObject("_Sampler");
        _Sampler.transform.parent = transform;

        Sample(m_Instant ? m_Clip.length : 0);
    }

    public void Stop()
    {
        if (!m_Started)
        {
            Start();
        }

        InnerUpdate(m_Clip.length);
        DestroyImmediate(this);
    }

    private void InnerUpdate(float _Dt)
    {
        if (m_Done)
        {
            return;
        }

        if (m_Instant)
        {
            _Dt = m_Clip.length;
        }

        Sample(_Dt);

        if (_Dt >= m_Clip.length)
        {
            m_Done = true;
            DestroyImmediate(_Sampler);
        }
    }

    /// <summary>
    /// Clamps the time to the clip length and mirrors it when reversed; for example, length 2 with
    /// 0.5 elapsed samples at 1.5. The child is detached and placed at the origin before sampling,
    /// then reparented after the callback.
    /// </summary>
    private void Sample(float _Dt)
    {
        _Dt = Mathf.Min(_Dt, m_Clip.length);
        if (m_Reverse)
        {
            _Dt = m_Clip.length - _Dt;
        }

        if (_Sampler != null)
        {
            _Sampler.transform.parent = null;
            _Sampler.transform.position = Vector3.zero;
            m_Clip.SampleAnimation(_Sampler, _Dt);

            if (m_TransformCallback != null)
            {
                m_TransformCallback(_Sampler.transform);
            }

            _Sampler.transform.parent = transform;
        }
    }
}
