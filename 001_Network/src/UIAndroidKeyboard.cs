#if UNITY_ANDROID
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIAndroidKeyboard : UIKeyboard
{
    private class KeyboardTypeChangedListener : ActionListener<bool>
    {
        public KeyboardTypeChangedListener(Action<bool> _OnKeyboardChanged) : base(_OnKeyboardChanged, "com.casino.utils.UIKeyboard$KeyboardTypeChangedListener") { }
        public void keyboardChanged(bool _IsSoftKeyboard)
        {
            base.Invoke(_IsSoftKeyboard);
        }
    }

    private class RectChangedListener : ActionListener<Rect>
    {
        public RectChangedListener(Action<Rect> _OnRectChanged) : base(_OnRectChanged, "com.casino.utils.UIKeyboard$RectChangedListener") { }
        public void rectChanged(int left, int top, int width, int height)
        {
            base.Invoke(new Rect(left / UICamera.pixelSize, top / UICamera.pixelSize, width / UICamera.pixelSize, height / UICamera.pixelSize));
        }
    }

    private class SpecialKeyListener : ActionListener<UIKeyboard.SpecialKey>
    {
        public SpecialKeyListener(Action<UIKeyboard.SpecialKey> _Delegate) : base(_Delegate, "com.casino.utils.UIKeyboard$SpecialKeyListener") { }
        public void enter()
        {
            base.Invoke(UIKeyboard.SpecialKey.Enter);
        }

        public void back()
        {
            base.Invoke(UIKeyboard.SpecialKey.Escape);
        }
    }

    private class TextChangedListener : ActionListener<string>
    {
        public TextChangedListener(Action<string> _Delegate) : base(_Delegate, "com.casino.utils.UIKeyboard$TextChangedListener") { }
        public void textChanged(string _Text)
        {
            base.Invoke(_Text);
        }
    }

    private class KeyboardStateChangedListener : ActionListener<bool>
    {
        public KeyboardStateChangedListener(Action<bool> _Delegate) : base(_Delegate, "com.casino.utils.UIKeyboard$KeyboardStateChangedListener") { }

        public void stateChanged(bool _IsShowing)
        {
            base.Invoke(_IsShowing);
        }
    }

    private enum TouchEventType
    {
        TouchDown = 0,
        TouchUp = 1,
        Move = 2,
    }

    private class TouchEventListener : AndroidJavaProxy
    {
        private Action<UIEventType, Vector2, Vector2> m_Action;
        public TouchEventListener(Action<UIEventType, Vector2, Vector2> _Action) : base("com.casino.utils.UIKeyboard$TouchEventListener") 
        {
            m_Action = _Action;
        }

        public void touch(int _Type, float _X, float _Y, float _DeltaX, float _DeltaY)
        {
            if(m_Action != null)
            {
                m_Action(UIEventTypeFromTouchType((TouchEventType)_Type), new Vector2(_X ,_Y ) / UICamera.pixelSize, new Vector2(_DeltaX ,_DeltaY ) / UICamera.pixelSize);
            }
        }

        private UIEventType UIEventTypeFromTouchType(TouchEventType _Type)
        {
            return _Type == TouchEventType.TouchDown ? UIEventType.TouchDown : ((_Type == TouchEventType.TouchUp) ? UIEventType.TouchUp :  UIEventType.TouchMove);
        }
    }

    private abstract class ActionListener<T> : AndroidJavaProxy
    {
        public ActionListener(Action<T> _Delegate, string _JavaName) : base(_JavaName)
        {
            Delegate = _Delegate;
        }

        protected Action<T> Delegate { get; private set; }

        protected void Invoke(T _Param)
        {
            if (Delegate != null)
            {
                 UIAndroidKeyboard androidKB = (UIAndroidKeyboard)UIKeyboard.instance;
                 lock(androidKB.m_CallbackQueue)
                 {
                     androidKB.m_CallbackQueue.Enqueue(delegate()
                     {
                         Delegate(_Param);
                     });
                 }
            }
        }
    }

    private bool m_IsSoft = true;

    private AndroidJavaObject   m_Instance;
    private Rect                m_ScreenRect;

    private bool m_NativeShowing = false;
    private bool m_HidingRequest = false;

    private Queue<Action>       m_CallbackQueue = new Queue<Action>();

    public bool IsHardware
    {
        get { return !m_IsSoft; }
    }

    public override void Show(UITextField _TextField, UIKeyboardType _KeyboardType, string _Text, string _PlaceHolder, int _MaxLen)
    {
        base.Show(_TextField, _KeyboardType, _Text, _PlaceHolder, _MaxLen);

        if (m_Instance == null)
            return;

        m_NativeShowing = true;
        m_HidingRequest = false;

        Color32 fontColor = Color.black;
        float fontSize = 12;
        bool clearButton = false;
        Rect textFieldRect = new Rect();
        if (ExtensionUINode.IsNotNULL(_TextField))
        {
            fontColor = _TextField.TextStyle.FontColor;
            fontSize = _TextField.TextStyle.FontSize;
            if (!Mathf.Approximately(0, _TextField.transform.lossyScale.x))
            {
                fontSize *= _TextField.transform.lossyScale.x;
            }
            fontSize *= UICamera.pixelSize;
            textFieldRect = _TextField.RectInWCS;
            Print.LogError("Edit Text Size is " + fontSize + " " + _TextField.transform.lossyScale.x + " " +  UICamera.pixelSize);
            clearButton = _TextField.ClearButton;
        } 
        SetText(_Text);

        RectOffset padding = ExtensionUINode.IsNotNULL(_TextField) ? _TextField.TextStyle.Padding : new RectOffset();
        float scale = ExtensionUINode.IsNotNULL(_TextField) ? _TextField.transform.lossyScale.x * UICamera.pixelSize : 0; 
        m_Instance.Call("show", fontSize, (int)_KeyboardType, StringToBytes(_Text ?? string.Empty), "#" + fontColor.r.ToString("X2") + fontColor.g.ToString("X2") + fontColor.b.ToString("X2"), new SpecialKeyListener(InvokeSpecialkeyEntered), _MaxLen, (int)(padding.left * scale), (int)(padding.top * scale), (int)(padding.right * scale), (int)(padding.bottom * scale), new TextChangedListener(OnTextChanged), (int)(textFieldRect.x * UICamera.pixelSize), (int)(textFieldRect.y * UICamera.pixelSize), (int)(textFieldRect.width * UICamera.pixelSize), (int)(textFieldRect.height * UICamera.pixelSize), clearButton);
    }

    public override void Hide()
    {
        m_HidingRequest = true;
    }

    public override void SetText(string _text)
    {
        if (m_Instance != null)
        {
            m_Instance.Call("setText", StringToBytes(_text ?? string.Empty));
        }
    }

    protected override void UpdateNativeTFRect(Rect _Rect)
    {
        m_Instance.Call("moveTextFieldTo", (int)(_Rect.x * UICamera.pixelSize), (int)(_Rect.y * UICamera.pixelSize), (int)(_Rect.width * UICamera.pixelSize), (int)(_Rect.height * UICamera.pixelSize));
    }

    void Awake()
    {
        using (AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            m_Instance = activityClass.GetStatic<AndroidJavaObject>("currentActivity").Call<AndroidJavaObject>("getKeyboard");
        }

        m_IsSoft = m_Instance.Call<bool>("isSoftwareKeyboard");
        m_Instance.Call("setKeyboardChangedListener", new KeyboardTypeChangedListener(b => { m_IsSoft = b; }));
        m_Instance.Call("setKeyboardRectChangedListener", new RectChangedListener(r => {
            InvokeKbRectChanged(GetRectFromScreenRect(r));
        }));
        m_Instance.Call("setTouchEventListener", new TouchEventListener((t,p,d) => {
            UIEvent touchEvent = new UIEvent();
            touchEvent.Type = t;
            touchEvent.Position = p;
            touchEvent.Delta = d;
            touchEvent.SourceType = UIEventSource.Touch;
            UIRender.instance.InjectEvent(touchEvent);
        }));
        m_Instance.Call("setKeyboardStateChangedListener", new KeyboardStateChangedListener(s => { m_NativeShowing = s; }));
    }

    private void NativeHide()
    {
        if(m_Instance != null)
        {
            m_Instance.Call("hide");
        }
    }

    private void OnTextChanged(string _NewText)
    {
        string handlerText = InvokeTextChanged(_NewText);
        if (handlerText != _NewText)
        {
            SetText(handlerText);
        }
    }
    
    private Rect GetRectFromScreenRect(Rect _ScreenRect)
    {
        return new Rect(0, _ScreenRect.height , UICamera.width, (UICamera.height - _ScreenRect.height));
    }

    private byte[] StringToBytes(string _Text)
    {
        return System.Text.Encoding.Unicode.GetBytes(_Text);
    }

    protected override void LateUpdate()
    {
        lock(m_CallbackQueue)
        {
            while(m_CallbackQueue.Count > 0)
            {
                Action c = m_CallbackQueue.Dequeue();
                if(c != null)
                {
                    c();
                }
            }
        }

        base.LateUpdate();

        AndroidJavaObject rect = m_Instance.Call<AndroidJavaObject>("getScreenRect"); 
        Rect screenRect = new Rect((float) rect.Get<int>("left"), (float) rect.Get<int>("top"),0,0);
        screenRect.width = rect.Get<int>("right") - screenRect.x;
        screenRect.height = rect.Get<int>("bottom") - screenRect.y;
        Rect screenRectInPixel = new Rect(screenRect.x / UICamera.pixelSize, screenRect.y / UICamera.pixelSize , screenRect.width / UICamera.pixelSize, screenRect.height / UICamera.pixelSize);

        if (screenRectInPixel != m_ScreenRect)
        {
            // screen size was changed
            m_ScreenRect = screenRectInPixel;
            InvokeKbRectChanged(GetRectFromScreenRect(m_ScreenRect));
        }

        if ( ExtensionUINode.IsNotNULL(Owner)  && screenRectInPixel.height > UICamera.height - 1 && !m_NativeShowing  )            
        {
            DetachKeyboardFromOwner();
        }

        if (m_HidingRequest)
        {
            NativeHide();
            m_HidingRequest = false;
        }
    }

    void  OnApplicationPause(bool _Pause)
    {
        if (_Pause)
        {
            Hide();
        }
        NativeHide();
    }
}
#endif
