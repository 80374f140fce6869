using UnityEngine;
using System;

/// <summary>
/// UINode che contiene una animazione di spostamento
/// </summary>
[ExecuteInEditMode]
public class UIMoveAnimationNode : UINode
{
    #region Variabili protected
    [SerializeField]
    Vector2 m_Target;
    [SerializeField]
    Vector2 m_From;

    /// <summary>
    /// Blend factor between m_From and m_Target; 0 gives From and 1 gives Target.
    /// </summary>
    [SerializeField]
    float m_Progress;
    #endregion

    #region Public methods
    static public UIMoveAnimationNode Create(UINode _Group, string _ID, Rect _Rect, bool _Centered = false)
    {
        UIMoveAnimationNode lObject = UITools.CreateObject<UIMoveAnimationNode>(_Group, _ID);
        lObject.Create(_Rect, _Centered);

        return lObject;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Verso cui spostare il nodo
    /// </summary>
    public Vector2 Target
    {
        get { return m_Target; }
        set { m_Target = value; }
    }
    /// <summary>
    /// Da quale parte provengono gli spostamenti
    /// </summary>
    public Vector2 From
    {
        get { return m_From; }
        set { m_From = value; }
    }
    /// <summary>
    /// Progresso dello spostamento (0.0 - 1.0)
    /// </summary>
    public float Progress
    {
        get
        {
            return m_Progress;
        }
        set
        {
            m_Progress = value;
            // Setting Progress moves the node at once. Setting Target or From alone does nothing
            // until Progress is set again.
            Update();
        }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Create the content of the node
    /// </summary>
    /// <param name="_Rect">The rectangle of the node</param>
    private void Create(Rect _Rect, bool _Centered)
    {
        if (_Centered)
        {
            // In centered mode the node sits at the rect's centre, and its local rect is shifted
            // by half the width and height. So a 100x40 rect gets a local rect from (-50,-20) to
            // (50,20).
            Create(new Rect(_Rect.center.x, _Rect.center.y, _Rect.width, _Rect.height));
            RectInLCS = new Rect(-_Rect.width / 2, -_Rect.height / 2, _Rect.width, _Rect.height);
        }
        else
        {
            Create(_Rect);
        }

        // Both ends start at the current offset, so any Progress value leaves the node in place
        // until Target or From is set.
        m_Target = Offset;
        m_From = Offset;
    }

    /// <summary>
    /// Update the position
    /// </summary>
    private void Update()
    {
        // Vector2.Lerp clamps Progress to 0..1, so values outside that range stop at the end
        // points.
        Offset = Vector2.Lerp(m_From, m_Target, m_Progress);
    }
    #endregion
}
