/*
 * Shows a spinning loader image with an optional text label below it, centred as one block in the
 * node. CreateOrUpdateView rebuilds all children and runs again when Text changes. Update rotates
 * the m_Pivot child every frame, either smoothly or in fixed steps.
 */
using UnityEngine;

public class UILoader : UINode
{
    #region Variables
    private UINode m_Pivot;
    private string m_Text;
    /// <summary>
    /// Step size in degrees; zero or less means continuous rotation.
    /// </summary>
    private float m_RotationAngle;
    private UIStyle m_LoaderStyle;
    private UIStyle m_LabelStyle;
    private float m_RotationTime = 0;
    #endregion Variables

    public UILoader() { }

    #region metods
    public static UILoader Create(UINode _Group, string _ID, Rect _Rect, string _Text, UIStyle _LoaderStyle = null, UIStyle _LabelStyle = null, float _RotationAngle = 0)
    {
        UILoader temp = UITools.CreateObject<UILoader>(_Group, _ID);
        temp.Create(_Rect, _Text, _LoaderStyle, _LabelStyle, _RotationAngle);
        return temp;
    }

    public void Create(Rect _Rect, string _Text, UIStyle _LoaderStyle = null, UIStyle _LabelStyle = null, float _RotationAngle = 0)
    {
        Create(_Rect);
        m_Text = _Text;
        m_LabelStyle = _LabelStyle == null ? UIRender.GetStyle("loader_label") : _LabelStyle;
        m_LoaderStyle = _LoaderStyle == null ? UIRender.GetStyle("loader_image") : _LoaderStyle;
        m_RotationAngle = _RotationAngle;
        CreateOrUpdateView();
    }
    private void CreateOrUpdateView()
    {
        // All children are removed first, so the old pivot and label are replaced on each rebuild.
        RemoveAllNodes();

        bool hasText = !string.IsNullOrEmpty(m_Text);
        string text = hasText ? m_Text : string.Empty;
        float textHeight = hasText ? m_LabelStyle.CalcHeight(text, RectInLCS.width, true) : 0f;
        // Block height is the text height plus 45, or 40 with no text. The block is centred
        // vertically, and the spinner centre sits 20 below its top. Example: node height 200 with
        // no text gives centre y = 80 + 20 = 100.
        float realHeight = hasText ? textHeight + 45f : 40f;

        Vector2 pivotPoint = new Vector2(0.5f * RectInLCS.width, 0.5f * (RectInLCS.height - realHeight) + 20);
        Rect realSizeOnScene = new Rect(pivotPoint.x - m_LoaderStyle.SpriteSize.width * 0.5f, pivotPoint.y - m_LoaderStyle.SpriteSize.height * 0.5f, m_LoaderStyle.SpriteSize.width, m_LoaderStyle.SpriteSize.height);
        Rect pivotRect = realSizeOnScene;
        // Shifting by half the size puts the pivot rect's corner on pivotPoint. The image is drawn
        // at minus half its size inside the pivot, so it is centred on the pivot's local origin.
        pivotRect.center += new Vector2(0.5f * realSizeOnScene.width, 0.5f * realSizeOnScene.height);
        m_Pivot = Create(this, "pivot", pivotRect);
        Rect loaderImageRect = new Rect(-0.5f * realSizeOnScene.width, -0.5f * realSizeOnScene.height, realSizeOnScene.width, realSizeOnScene.height);
        UIImage.Create(m_Pivot, "loader_image", loaderImageRect, m_LoaderStyle).IgnoreEvents = true;

        if (hasText)
        {
            // The label starts 45 below the top of the block.
            UIText.Create(this, "loader_label", new Rect(0f, 0.5f * (RectInLCS.height - realHeight) + 45f, RectInLCS.width, textHeight), text, m_LabelStyle).IgnoreEvents = true;
        }
    }
    #endregion metods

    #region get/set
    public string Text
    {
        get { return m_Text; }
        set
        {
            if (m_Text != value)
            {
                m_Text = value;
                CreateOrUpdateView();
            }
        }
    }

    #endregion get/set

    private void Update()
    {
        if (m_Pivot.IsNotNULL())
        {
            // Stepped mode: time accumulates at 360 degrees per second, and when it reaches the
            // angle the pivot jumps by that angle; e.g. 30 gives one 30-degree step about every
            // 1/12 second. Otherwise the pivot turns 360 degrees per second.
            if (m_RotationAngle > 0)
            {
                m_RotationTime += Time.deltaTime * 360f;
                if (m_RotationTime >= m_RotationAngle)
                {
                    m_Pivot.transform.Rotate(new Vector3(0f, 0f, m_RotationAngle));
                    m_RotationTime = 0;
                }
            }
            else
            {
                m_Pivot.transform.Rotate(new Vector3(0f, 0f, Time.deltaTime * 360f));
            }
        }
    }
}
