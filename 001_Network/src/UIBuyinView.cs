using UnityEngine;

/// <summary>
/// One label of a stakes wheel (UIBuyInWheel): the value text, dimmed while locked, bright while
/// it stands at the centre. A tap on it brings it to the centre.
/// </summary>
public class UIBuyinView : UINode
{
	#region Constants

	/// <summary>The width of one label; labels stand side by side at Width * index.</summary>
	public const float Width = 180f;

	#endregion

	#region Fields

	protected UIBuyInWheel m_Wheel;
	protected UIText m_Text;
	protected bool m_IsHD;
	private bool m_Locked;
	private bool m_Selected;
	private int m_Index;

	#endregion

	#region Properties

	/// <summary>The position of the label in its wheel.</summary>
	public int Index { get { return m_Index; } }

	/// <summary>A locked value (not yet open to the player) is drawn dimmed.</summary>
	public bool Locked
	{
		get { return m_Locked; }
		set { m_Locked = value; UpdateLook(); }
	}

	/// <summary>True while the label stands at the centre of the wheel.</summary>
	public bool Selected
	{
		get { return m_Selected; }
		set
		{
			if (m_Selected == value)
				return;
			m_Selected = value;
			UpdateLook();
		}
	}

	/// <summary>The shown text.</summary>
	public string Text
	{
		get { return m_Text.IsNotNULL() ? m_Text.Text : string.Empty; }
		set { if (m_Text.IsNotNULL()) m_Text.Text = value; }
	}

	#endregion

	#region Create

	public static UIBuyinView Create(UINode _Group, string _ID, Rect _Rect, UIBuyInWheel _Wheel, string _Text, int _Index, bool _Locked, bool _IsHD)
	{
		UIBuyinView view = UITools.CreateObject<UIBuyinView>(_Group, _ID);
		view.Create(_Rect, _Wheel, _Text, _Index, _Locked, _IsHD);
		return view;
	}

	public void Create(Rect _Rect, UIBuyInWheel _Wheel, string _Text, int _Index, bool _Locked, bool _IsHD)
	{
		base.Create(_Rect);
		m_Wheel = _Wheel;
		m_Index = _Index;
		m_Locked = _Locked;
		m_IsHD = _IsHD;

		m_Text = UIText.Create(this, "text", new Rect(0f, 0f, _Rect.width, _Rect.height), _Text ?? string.Empty, UIRender.GetStyle(_IsHD ? "lobby_wheel_value_hd" : "lobby_wheel_value"));

		// An invisible button over the label: a tap centres it.
		UIButton.Create(this, "button", new Rect(0f, 0f, _Rect.width, _Rect.height), string.Empty, UIRender.GetStyle("invisible_rect_button"), OnClick);
		UpdateLook();
	}

	#endregion

	#region Private

	private void OnClick()
	{
		if (m_Wheel.IsNotNULL() && m_Wheel.Draggable.IsNotNULL())
			m_Wheel.Draggable.Recenter(this, false);
	}

	/// <summary>Dims a locked label and lights the centred one.</summary>
	protected virtual void UpdateLook()
	{
		if (m_Text.IsNULL())
			return;
		float alpha = m_Locked ? 0.4f : (m_Selected ? 1f : 0.7f);
		m_Text.transform.localScale = m_Selected ? new Vector3(1.15f, 1.15f, 1f) : Vector3.one;
		m_Text.Alpha = alpha;
	}

	#endregion
}
