using UnityEngine;

/// <summary>
/// A text field whose text wraps over several lines: its height follows the text, from one line
/// up to the height of MaxArea (its width is MaxArea's), and each change of size is reported
/// through OnChangeSize so the owner can lay out around it.
/// </summary>
public class UIMultilineTextField : UITextField
{
	#region Fields

	private Rect m_MaxArea;
	private string m_MeasuredText = null;
	private float m_MeasuredWidth = -1f;

	#endregion

	#region Create

	/// <summary>Creates the field in _Rect, which is also its first MaxArea.</summary>
	public static new UIMultilineTextField Create(UINode _Group, string _ID, Rect _Rect, string _Text, string _Placeholder, UIStyle _Style, int _MaxLength = 255, bool _ClearButton = true, UIKeyboardType _KeyboardType = UIKeyboardType.Text, bool _HideInput = true, bool _Multiline = true)
	{
		UIMultilineTextField field = UITools.CreateObject<UIMultilineTextField>(_Group, _ID);
		field.m_MaxArea = new Rect(0f, 0f, _Rect.width, _Rect.height);
		field.Create(_Rect, _Text, _Placeholder, _Style, _MaxLength, _ClearButton, _KeyboardType);
		field.TextChanged += delegate { field.UpdateHeight(); };
		field.UpdateHeight();
		return field;
	}

	#endregion

	#region Properties

	/// <summary>
	/// The largest the field may be (only its size counts: the field keeps its position). Setting
	/// it fits the field again.
	/// </summary>
	public Rect MaxArea
	{
		get { return m_MaxArea; }
		set
		{
			m_MaxArea = value;
			m_MeasuredText = null;
			UpdateHeight();
		}
	}

	/// <summary>The lines the text takes at the field's width.</summary>
	public int LineCount
	{
		get
		{
			string[] lines = TextStyle.SplitLines(Text, InnerWidth);
			return Mathf.Max(1, lines.Length);
		}
	}

	private float InnerWidth { get { return Mathf.Max(0f, m_MaxArea.width - TextStyle.Padding.horizontal); } }

	#endregion

	#region Layout

	/// <summary>Fits the height to the text: one line at least, MaxArea's height at most.</summary>
	public void UpdateHeight()
	{
		string text = Text;
		if (text == m_MeasuredText && Mathf.Approximately(m_MeasuredWidth, m_MaxArea.width))
			return;
		m_MeasuredText = text;
		m_MeasuredWidth = m_MaxArea.width;
		float lineHeight = TextStyle.CalcLineHeight();
		float height = LineCount * lineHeight + TextStyle.Padding.vertical;
		float minHeight = lineHeight + TextStyle.Padding.vertical;
		float maxHeight = m_MaxArea.height > 0f ? m_MaxArea.height : float.MaxValue;
		height = Mathf.Clamp(height, Mathf.Min(minHeight, maxHeight), maxHeight);
		Rect rect = RectInLCS;
		RectInLCS = new Rect(rect.x, rect.y, m_MaxArea.width > 0f ? m_MaxArea.width : rect.width, height);
	}

	/// <summary>The text label and the clear button (at the top right) follow the field's size.</summary>
	protected override void UpdateSizes(Rect _Prev, Rect _New)
	{
		base.UpdateSizes(_Prev, _New);
		Transform label = transform.Find("text");
		UINode labelNode = label != null ? label.GetComponent<UINode>() : null;
		if (labelNode.IsNotNULL())
			labelNode.RectInLCS = TextStyle.Padding.Remove(_New);
		if (ClearButton.IsNotNULL())
		{
			// Square, no higher than the field (it was made as high as the field's first area).
			float size = Mathf.Min(ClearButton.RectInLCS.width, _New.height);
			ClearButton.Rect = new Rect(_New.xMax - size, _New.y, size, size);
		}
	}

	/// <summary>The text also changes when set from code (which reports no change): the height follows each frame.</summary>
	protected override void DoUpdate()
	{
		base.DoUpdate();
		UpdateHeight();
	}

	#endregion
}
