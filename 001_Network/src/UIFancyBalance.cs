/*
 * Shows a titled balance box whose number rolls up toward a value read from a caller-supplied
 * function. Create builds the background, title and number label, then seeds the shown amount from
 * that function. Update must run each frame: it reads the target again and moves the shown amount
 * a step toward it when the target is more than 5 above. Otherwise it snaps straight to the
 * target. When the target differs from the last one seen, it calls the change callback.
 */
using System;

using UnityEngine;


public class UIFancyBalance : UINode
{
  private UILabel m_Label = null;
  private double m_PrevAmount = 0.0;
  private double m_PrevTarget = 0.0;
  private Func<double> m_CheckTarget = null;
  private Action m_TargetChanged = null;

  public static UIFancyBalance Create(UINode _Group, string _ID, Rect _Rect, Func<double> _CheckTarget, Action _TargetChanged, string _Text, Vector2 _Scale)
  {
    UIFancyBalance ret = UITools.CreateObject<UIFancyBalance>(_Group, _ID);
    ret.Create(_Group, _Rect, _CheckTarget, _TargetChanged, _Text, _Scale);
    return ret;
  }

  public static Vector2 Size
  {
    get
    {
      return new Vector2(180.0f, 92.0f);
    }
  }
  
  public void Create(UINode _Group, Rect _Rect, Func<double> _CheckTarget, Action _TargetChanged, string _Text, Vector2 _Scale)
  {
    Create(_Rect);

    m_CheckTarget = _CheckTarget;
    m_TargetChanged = _TargetChanged;

    UIStyle bg_style = UIRender.GetStyle("fancy_balance_bg");
    // Every child rect is derived from the 180x92 base size times _Scale, so a scale of (0.5, 0.5)
    // gives a 90x46 box.
    Rect bgRect = new Rect(0.0f, 0.0f, Size.x * _Scale.x, Size.y * _Scale.y);
    UIImage.Create(this, "bg", bgRect, bg_style);

    UIStyle label_style = UIRender.GetStyle("fancy_balance_title");
    Rect title_rect = new Rect(0.0f, 0.0f, bgRect.width, bgRect.height * 0.5f);
    UIText.Create(this, "title_label", title_rect, Language.Get(_Text), label_style);

    float inner_height = 50.0f * _Scale.y;
    UIStyle inner_style = UIRender.GetStyle("fancy_balance_label");
    Rect inner_rect = new Rect(0.0f, bgRect.height - inner_height, bgRect.width, inner_height);
    inner_rect = bg_style.RemovePaddingFromRect(inner_rect, UIStyleStateType.Normal);
    m_Label = UILabel.Create(this, "balance_label", inner_rect, Utility.ToDisplayCurrencyString(Account.instance.Info.Amount), inner_style);

    // Seeding both fields from the target means the first Update shows no roll and raises no
    // change callback unless the target has moved since.
    m_PrevAmount = _CheckTarget();
    m_PrevTarget = m_PrevAmount;
  }

  public void Update()
  {
    double target = m_CheckTarget();
    double diff = (target - m_PrevAmount);

    const double minDif = 5;

    // Only gaps above 5 animate; drops and small rises snap at once.
    if (diff > minDif)
    {
      const double speedFactor = 10.0;
      // When 10 * deltaTime is 1 or more (frames of 0.1 s or longer), the whole gap is added in
      // one step. For example, with a gap of 1000 at 0.02 s per frame, the step is 1000 * 10 *
      // 0.02 = 200.
      if (speedFactor * Time.deltaTime < 1.0f)
      {
        diff = (long)diff * (long)speedFactor * (double)Time.deltaTime;
      }

      m_PrevAmount += diff;
    }
    else
    {
      m_PrevAmount = target;
    }

    m_Label.Text = Utility.ToDisplayCurrencyString(m_PrevAmount);

    // The callback fires once per distinct target value, not once per frame.
    if (m_PrevTarget != target)
    {
      m_PrevTarget = target;

      if (m_TargetChanged != null)
      {
        m_TargetChanged();
      }
    }
  }
}
