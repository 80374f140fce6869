using UnityEngine;
using System.Collections;


/// <summary>
/// Tutorial pointer that moves, taps and swipes; its coroutines are meant to be chained with yield.
/// </summary>
public class UIFinger : UINode
{
  private UINode m_Finger;
  private Vector2? m_FingerOffset = null;
  private Vector2 m_DefaultFingerPosition;
  private const float TAP_SCALEFACTOR = 0.9f;
  private const float TAP_DURATION = TwinTime.TimeFactor * 0.5f;

  /* ------------------------------------  PROPERTY  -------------------------------------- */
  private UIStyle FingerStyle
  {
    get
    {
      bool CURSOR_STYLE = false;

      return CURSOR_STYLE? UIRender.GetStyle("tutorial_cursor") : UIRender.GetStyle(AppConfig.IS_HD ? "tutorial_finger_hd" : "tutorial_finger");
    }
  }

  /// <summary>
  /// Computed from the style padding once and cached, so the sprite tip lands on the target point.
  /// </summary>
  private Vector2 FingerOffset
  {
    get
    {
      if (m_FingerOffset.HasValue == false)
      {
        UIStyle fingerStyle = FingerStyle;
        m_FingerOffset = new Vector2((float)fingerStyle.Padding.left, (float)fingerStyle.Padding.top);
      }

      return m_FingerOffset.Value;
    }
  }

  public static UIFinger Instantiate(UINode _Group)
  {
    UIFinger ret = UITools.CreateObject<UIFinger>(_Group, "Finger");
    ret.Create();

    return ret;
  }

  private void Create()
  {
    // The default position is horizontally centred and 10 units below the camera height.
    m_DefaultFingerPosition = new Vector2(UICamera.halfWidth, UICamera.height + 10);
    m_Finger = UIImage.Create(this, "Finger", new Rect(m_DefaultFingerPosition.x, m_DefaultFingerPosition.y, FingerStyle.SpriteSize.width, FingerStyle.SpriteSize.height), FingerStyle);
  }
  
  /// <summary>
  /// Target points are in the same space as the finger's local position and are shifted by the
  /// finger offset.
  /// </summary>
  public IEnumerator Move(Vector2 _TargetPoint, float _duration)
  {
    Vector2 targetPos = new Vector2(_TargetPoint.x + FingerOffset.x, _TargetPoint.y + FingerOffset.y);
    Vector3 initialPos = m_Finger.transform.localPosition;
    
    // A zero or negative duration jumps straight to the target.
    if (_duration > 0)
    {
      float time = 0;
      
      while (time < _duration)
      {
        // Interpolate the position.
        float newX = Mathf.SmoothStep(initialPos.x, targetPos.x, time / _duration);
        float newY = Mathf.SmoothStep(initialPos.y, targetPos.y, time / _duration);
        m_Finger.transform.localPosition = new Vector3(newX, newY, m_Finger.transform.localPosition.z);
        
        // Wait a frame so we don't iterate the entire while loop in one render call.
        yield return new WaitForEndOfFrame();
        
        // Account for the frame that just elapsed from the last time we checked.
        time += Time.deltaTime;
      }
    }
    
    // Ensure that the finger is exactly where we want it when we're done.
    m_Finger.transform.localPosition = new Vector3(targetPos.x, targetPos.y, m_Finger.transform.localPosition.z);
  }

  /// <summary>
  /// Presses the finger by shrinking it to 0.9; with no positive duration the scale is left
  /// unchanged.
  /// </summary>
  public IEnumerator TouchDown(float _duration)
  {
    if (_duration > 0)
    {
      float time = 0;

      while (time < _duration)
      {
        // Interpolate the scale value.
        float newScale = Mathf.SmoothStep(1.0f, TAP_SCALEFACTOR, time / _duration);
        m_Finger.transform.localScale = new Vector3(newScale, newScale, m_Finger.transform.localScale.z);

        // Wait a frame so we don't iterate the entire while loop in one render call.
        yield return new WaitForEndOfFrame();

        // Account for the frame that just elapsed from the last time we checked.
        time += Time.deltaTime;
      }

      // Ensure that the finger has exactly the scale we want when we're done.
      m_Finger.transform.localScale = new Vector3(TAP_SCALEFACTOR, TAP_SCALEFACTOR, m_Finger.transform.localScale.z);
    }
  }

  /// <summary>
  /// Restores scale 1; with no positive duration the scale is left unchanged.
  /// </summary>
  public IEnumerator TouchUp(float _duration)
  {
    if (_duration > 0)
    {
      float time = 0;

      while (time < _duration)
      {
        // Interpolate the scale value.
        float newScale = Mathf.SmoothStep(TAP_SCALEFACTOR, 1.0f, time / _duration);
        m_Finger.transform.localScale = new Vector3(newScale, newScale, m_Finger.transform.localScale.z);

        // Wait a frame so we don't iterate the entire while loop in one render call.
        yield return new WaitForEndOfFrame();

        // Account for the frame that just elapsed from the last time we checked.
        time += Time.deltaTime;
      }

      // Ensure that the finger has exactly the scale we want when we're done.
      m_Finger.transform.localScale = new Vector3(1.0f, 1.0f, m_Finger.transform.localScale.z);
    }
  }

  /// <summary>
  /// Only the position is reset; a pressed scale stays as it is.
  /// </summary>
  public void Reset()
  {
    m_Finger.transform.localPosition = new Vector3(m_DefaultFingerPosition.x, m_DefaultFingerPosition.y, m_Finger.transform.localPosition.z);
  }

  /// <summary>
  /// Ends with the finger still pressed; pair with TouchUp or UntouchAndRemove.
  /// </summary>
  public IEnumerator MoveAndTouch(Vector2 _TargetPoint, float _moveduration, float _pause)
  {
    // Move the cursor to the point (TargetPoint).
    yield return base.StartCoroutine(Move(_TargetPoint, _moveduration));

    // Pause.
    yield return new WaitForSeconds(_pause);

    // Touch down the cursor.
    yield return base.StartCoroutine(TouchDown(TAP_DURATION));
  }

  public IEnumerator MoveAndClick(Vector2 _TargetPoint, float _moveduration, float _pause)
  {
    yield return base.StartCoroutine(MoveAndTouch(_TargetPoint, _moveduration, _pause));

    // Pause.
    yield return new WaitForSeconds(_pause);

    // Untouch down the cursor.
    yield return base.StartCoroutine(TouchUp(TAP_DURATION));
  }
  
  /// <summary>
  /// The offset is subtracted first because Move adds it back, landing exactly on the default
  /// position.
  /// </summary>
  public IEnumerator UntouchAndRemove(float _pause, float _moveduration)
  {
    // Untouch down the cursor.
    yield return base.StartCoroutine(TouchUp(TAP_DURATION));

    // Pause.
    yield return new WaitForSeconds (_pause);

    // Move the Finger off-screen.
    yield return StartCoroutine(this.Move(new Vector2(m_DefaultFingerPosition.x - FingerOffset.x, m_DefaultFingerPosition.y - FingerOffset.y), _moveduration));
  }

  /// <summary>
  /// Assumes the finger is already at the start of the swipe.
  /// </summary>
  public IEnumerator SwipeTo(Vector2 _TargetPoint, float _moveduration)
  {
    // Touch down the cursor.
    yield return base.StartCoroutine(TouchDown(TAP_DURATION));
    
    // Move the cursor to the point (TargetPoint).
    yield return StartCoroutine(Move(_TargetPoint, _moveduration));

    // Untouch down the cursor.
    yield return base.StartCoroutine(TouchUp(TAP_DURATION));
  }

  public IEnumerator MoveTouchRemove(Vector2 _TargetPoint, float _moveduration = TwinTime.TimeFactor * 1.0f, float _pause = TwinTime.TimeFactor * 0.3f, float _removeduration = TwinTime.TimeFactor * 1.0f)
  {
    // Move the cursor to the point (TargetPoint) and touch down it.
    yield return StartCoroutine(this.MoveAndTouch(_TargetPoint, _moveduration, _pause));

    // Pause.
    yield return new WaitForSeconds(_pause);
    
    // Untouch down it and move away.
    yield return StartCoroutine(this.UntouchAndRemove(_pause, _removeduration));
  }

  /// <summary>
  /// Move with zero duration sets the position before its first yield, so the finger moves within
  /// this call.
  /// </summary>
  public void MoveInstant(Vector2 _TargetPoint)
  {
    StartCoroutine(Move(_TargetPoint, 0.0f));
  }
}
