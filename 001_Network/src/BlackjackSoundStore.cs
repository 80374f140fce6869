/*
 * Gives each audio source set up by the store a custom distance rolloff that follows the
 * serialized volume curve.
 */
using UnityEngine;

public class BlackjackSoundStore : SoundStore
{
    [SerializeField]
    private AnimationCurve m_VolumeCurve;

    protected override void SettingSource(AudioSource _Source, SfxAsset _Asset)
    {
        base.SettingSource(_Source, _Asset);
        _Source.rolloffMode = AudioRolloffMode.Custom;
        _Source.SetCustomCurve(AudioSourceCurveType.CustomRolloff, m_VolumeCurve);
    }
}
