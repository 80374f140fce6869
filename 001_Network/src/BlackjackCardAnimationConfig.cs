/*
 * Holds inspector-set curves, angles, scale and delays for card animations, and measures a curve's
 * duration from its keys.
 */
using UnityEngine;

public class BlackjackCardAnimationConfig : MonoBehaviour
{
    public AnimationCurve AnimationUp2Table, AnimationTable2Hand;
    public AnimationCurve AnimationHand2Deck;
    public AnimationCurve AnimationRotateDeck;
    public AnimationCurve AnimationSplit;
    public AnimationCurve AnimationHand;
    public AnimationCurve AnimationFade;
    public AnimationCurve AnimationDownFade;
    public float Up2HandPoint = 0.7f;
    public float Up2HandScale = 1.0f, VarianceRotate = 30.0f;
    public float Rotate2Deck = 60.0f;
    public float DealDelay = 0.5f, DeckDelay = 0.165f, DeckRotateDelay = 0.165f;

    public static float GetAnimationLength(AnimationCurve _Animation)
    {
        if (_Animation != null && _Animation.keys != null && _Animation.keys.Length > 0)
            return _Animation[_Animation.keys.Length - 1].time;
        return 0.0f;
    }
}
