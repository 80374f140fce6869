/*
 * Base for windows sized against a standard 578-high frame, up to 940 wide and narrowed to the
 * camera width minus 47. It derives per-axis scale, a 27-unit padding and an offset from the
 * window's rect.
 */
using UnityEngine;

public abstract class UIFancyWindow : UINode
{
  public static Vector2 StandardSize
  {
    get
    {
      return new Vector2(Mathf.Min(940, UICamera.width - 47), 578.0f);
    }
  }
  
  protected Vector2 Scale
  {
    get
    {
      Vector2 standardSize = StandardSize;
      return new Vector2(Rect.width / standardSize.x, Rect.height / standardSize.y);
    }
  }
  
  protected Vector2 WindowPadding
  {
    get
    {
      return new Vector2(27.0f * Scale.x, 27.0f * Scale.y);
    }
  }
  
  protected Vector2 ScaleOffset
  {
    get
    {
      Vector2 standardSize = StandardSize;
      Vector2 scale = Scale;
      // For example, a 470-wide window in a 940 standard has scale 0.5, so x is 940 * 0.5 * 0.5 /
      // 2 = 117.5.
      return new Vector2((standardSize.x * (1.0f - scale.x) * scale.x) / 2.0f, (standardSize.y * (1.0f - scale.y) * scale.y) / 2.0f);
    }
  }
}
