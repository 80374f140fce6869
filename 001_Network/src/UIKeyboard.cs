/*
 * Keeps one shared keyboard and the one text field that owns it. Show hands ownership to a field,
 * and the Invoke methods pass keyboard rect, text and special-key events to that owner. A rect
 * change sets a camera offset, and LateUpdate sends the owner's rect, moved by that offset, to
 * UpdateNativeTFRect.
 */
using UnityEngine;

public abstract class UIKeyboard : MonoBehaviour
{
    static UIKeyboard()
    {
		instance = PluginUtility.CreateSinglton<UIAndroidKeyboard>();
    }
	
	protected UITextField Owner {
		get {
			return m_Owner;
		}
	}
	
    public enum SpecialKey
    {
        Enter = 0,
        Escape,
        Tab,
    }

	public static UIKeyboard instance
	{
		get; private set;
	}

    public virtual void Show(UITextField _TextField, UIKeyboardType _KeyboardType, string _Text, string _PlaceHolder, int _MaxLen)
    {
        // Showing again for the field that already owns the keyboard keeps it as owner without
        // stopping its editing.
        if ( ExtensionUINode.IsNotNULL(m_Owner) && ExtensionUINode.IsNotEqual(m_Owner, _TextField) )
        {
            DetachKeyboardFromOwner();
        }

        m_Owner = _TextField;
        SpeechKit.stop();
    }

    public bool CheckOwnership(UITextField _textField)
    {
        return ExtensionUINode.IsEqual(Owner, _textField);
    }

    protected void DetachKeyboardFromOwner()
    {
        if (ExtensionUINode.IsNotNULL(m_Owner) )
        {
            m_Owner.StopEditing(false);
        }
        m_Owner = null;
    }

    protected void InvokeKbRectChanged(Rect _Rect)
    {
        if (ExtensionUINode.IsNotNULL(m_Owner) )
        {
            m_Owner.OnKeyboardRectChanged(_Rect);
            // The offset is how far the field's bottom, clamped to the screen height, reaches past
            // the keyboard's y. For example, yMax 500, height 800 and keyboard y 300 give 200, and
            // a keyboard below the field gives 0.
            m_CameraOffset = Mathf.Max(Mathf.Min(m_Owner.RectInWCS.yMax , UICamera.height) - _Rect.y , 0);
        } else
        {
            m_CameraOffset = 0;
        }
        UICamera.instance.ShiftCamera(m_CameraOffset);
    }

    protected string InvokeTextChanged(string _kbText)
    {
        if(ExtensionUINode.IsNotNULL(m_Owner) )
        {
            // The owner may return different text; the Android keyboard sends that text back to
            // the native field.
            return m_Owner.OnTextChanged(_kbText);
        }
        return _kbText;
    }

    protected void InvokeSpecialkeyEntered(UIKeyboard.SpecialKey _key)
    {
        if(ExtensionUINode.IsNotNULL(m_Owner) )        
        {
            m_Owner.OnSpecialKeyEntered(_key);
        }
    }

    protected virtual void LateUpdate()
    {
        if (ExtensionUINode.IsNotNULL(m_Owner))
        {
            Rect ownerRect = OwnerRectWithShift;
            // The rect is compared with the last one sent, so UpdateNativeTFRect runs only on
            // frames where the shifted rect changed.
            if (m_TextFieldRect != ownerRect)
            {
                m_TextFieldRect = ownerRect;
                UpdateNativeTFRect(m_TextFieldRect);
            }
        } 
    }

	public abstract void Hide ();
	public abstract void SetText (string _text);

    protected abstract void UpdateNativeTFRect(Rect _Rect);

    protected Rect OwnerRectWithShift
    {
        get
        {
            return new Rect(m_Owner.RectInWCS.x, m_Owner.RectInWCS.y - m_CameraOffset, m_Owner.RectInWCS.width, m_Owner.RectInWCS.height);
        }
    }

    private Rect            m_TextFieldRect; 
    private UITextField     m_Owner;
    private float           m_CameraOffset;
}
