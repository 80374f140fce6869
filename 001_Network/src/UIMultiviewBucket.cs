/*
 * Covers the node with a white overlay that, after Spell is called, blinks three times over 1.8
 * seconds and then hides. Spell records the start time and rebuilds the overlay, and Update
 * derives the overlay's alpha from the elapsed time each frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMultiviewBucket : UINode
{
    const float SPELL_WAVE_TIME = 0.6f;
    const float SPELL_WAVE_COUNT = 3f;
    const float SPELL_ALPHA = 0.5f;

    public static UIMultiviewBucket Create(UINode _Group, string _Name, Rect _Rect)
    {
        var result = UITools.CreateObject<UIMultiviewBucket>(_Group, "bucket");
        result.Create(_Rect);

        return result;
    }

    public void Spell()
    {
        m_StartSpellTime = Time.time;
        CreateSpellNode();
    }

    void Update()
    {
        // Before the first Spell there is no overlay, so Update does nothing.
        if (m_SpellNode.IsNotNULL())
        {
            float spellTime = Time.time - m_StartSpellTime;
            const float waveLifeTime = SPELL_WAVE_TIME * SPELL_WAVE_COUNT;
            bool showSpell = spellTime < waveLifeTime;

            if (!showSpell && m_SpellNode.gameObject.activeSelf)
            {
                m_SpellNode.gameObject.SetActive(false);
            }

            if (showSpell)
            {
                if (!m_SpellNode.gameObject.activeSelf)
                {
                    m_SpellNode.gameObject.SetActive(true);
                }

                // The phase runs from 0 to π over the lifetime; multiplying by 3 gives three |sin|
                // peaks. At 0.3 s the phase is π/6, so the alpha is |sin(π/2)|*0.5 = 0.5.
                var wavePhase = Mathf.PI * spellTime / waveLifeTime;
                var blink = Mathf.Abs(Mathf.Sin(SPELL_WAVE_COUNT * wavePhase));

                m_SpellNode.SetAlpha(blink * SPELL_ALPHA);
            }
        }
    }

    private void CreateSpellNode()
    {
        // The previous overlay is removed so repeated Spell calls do not stack overlays.
        if (m_SpellNode.IsNotNULL())
        {
            m_SpellNode.Remove(-1f);
        }

        UIStyle whitePattern = UIRender.GetStyle("white_pattern");

        m_SpellNode = UIImage.Create(this, "spell", RectInLCS, whitePattern);
        m_SpellNode.IgnoreEvents = true;
        // The overlay starts clear and inactive, so nothing shows until Update activates it and
        // sets its alpha.
        m_SpellNode.Color = Color.clear;
        m_SpellNode.gameObject.SetActive(false);
    }

    private UINode m_SpellNode;
    private float  m_StartSpellTime;
}
