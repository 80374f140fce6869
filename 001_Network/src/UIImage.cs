/*
 * Builds and maintains the mesh for a UI node from an atlas sprite chosen by the current style and
 * style state. A style or state change runs UpdateSprite, which releases the old material and
 * sprite and registers a request with AtlasManager. The answer arrives in OnSpriteUpdate, which
 * links the sprite through the Sprite property and then calls BuildMesh. BuildMesh computes the
 * drawn rectangle, adds a MeshFilter and renderer if needed, allocates a material, and hands off
 * to a nine-slice, repeated-tile or mirrored-tile builder. Those builders fill the per-vertex
 * color and UV buffers, which UpdateColor and UpdateTexCoords later change in place without
 * rebuilding geometry. The node also claims touch-down events that land on the drawn area.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[UIPool.PoolType]
public class UIImage : UINode, IImage
{
	/// <summary>
	/// Per-state source of image name, scale mode, border, alignment, offsets and color mask; null
	/// or UIStyle.none means no sprite is requested.
	/// </summary>
	[SerializeField] protected UIStyle m_Style = null;

    /// <summary>
    /// Local-space rectangle the mesh actually covers, set by ComputeBounding at the start of
    /// BuildMesh; the builders, Reflect and the mesh bounds all read it afterwards.
    /// </summary>
    protected Rect m_Bounding;

    /// <summary>
    /// Backing field for Sprite; assign through the property so the sprite's link, enabled and
    /// on-screen counters stay balanced.
    /// </summary>
    [SerializeField] private UIAtlasRect m_Sprite = null;
    /// <summary>
    /// When true, the middle cell of the nine-slice grid is left undrawn and touches inside the
    /// inner area are not claimed.
    /// </summary>
    [SerializeField] private bool m_IsFrame = false;

    public event Action OnSpriteStateChanged = null;

	/// <summary>
	/// Descriptor obtained from UIRender.AllocMaterial; every place that replaces it first returns
	/// the old one with DeallocMaterial.
	/// </summary>
	protected UIMaterial m_MaterialDescr = null;

	[SerializeField] protected MeshFilter m_MeshFilter = null;
	[SerializeField] private Renderer m_MeshRenderer = null;

    private UIStyleStateType m_State = UIStyleStateType.Normal;

    /// <summary>
    /// One color per vertex of the last built mesh, overwritten by UpdateColor so a tint change
    /// needs no rebuild.
    /// </summary>
    private Color[] m_Colors = null;
    /// <summary>
    /// Normalized 0..1 sprite coordinates per vertex; BuildUVs maps them into the atlas rectangle.
    /// </summary>
    private Vector2[] m_sUVs = null;
    /// <summary>
    /// Output buffer of BuildUVs that is assigned to mesh.uv; each builder allocates it with the
    /// same length as m_sUVs.
    /// </summary>
    private Vector2[] m_dUVs = null;

    /// <summary>
    /// Per-vertex uv2 flag: (1,0) after DisablePixelPerfect, otherwise (0,0).
    /// </summary>
    private Vector2[] m_dUV2s = null;

    /// <summary>
    /// Remembered flags, so each real transition changes the sprite's counter exactly once and
    /// repeated sets of the same value do nothing.
    /// </summary>
    private bool m_SpriteEnabled = false;
    private bool m_SpriteOnScreen = false;

    /// <summary>
    /// Skinned mode binds every vertex to one of four corner bones, so moving a bone moves its
    /// quarter of the mesh.
    /// </summary>
    [SerializeField] private bool m_SkinnedMesh = false;
    [SerializeField] private Transform[] m_Bones = null;
    [SerializeField] private Matrix4x4[] m_BindPoses = null;

    /// <summary>
    /// One-way switch set by DisablePixelPerfect; nothing in this class clears it.
    /// </summary>
    private bool m_DisablePP;

    /// <summary>
    /// Shorthand overloads default to the Normal state, no frame and always on screen.
    /// </summary>
    public static UIImage Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style, bool _SkinnedMesh = false)
	{
        return Create(_Group, _ID, _Rect, UIStyleStateType.Normal, false, _Style, true, _SkinnedMesh);
    }

    public static UIImage Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, UIStyle _Style, bool _SkinnedMesh = false)
	{
        return Create(_Group, _ID, _Rect, _StyleState, false, _Style, true, _SkinnedMesh);
    }

    public static UIImage Create(UINode _Group, string _ID, Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style, bool _AlwaysOnScreen = true, bool _SkinnedMesh = false)
    {
        // Creates the node object under the group first, then runs the instance Create that sets
        // up the style and sprite.
        UIImage image = UITools.CreateObject<UIImage>(_Group, _ID);
        image.Create(_Rect, _StyleState, _IsFrame, _Style, _AlwaysOnScreen, _SkinnedMesh);
        return image;
    }

    /// <summary>
    /// Each transition adds or removes this image's share of the current sprite's EnabledCounter;
    /// the Sprite setter moves that share when the sprite changes.
    /// </summary>
    private bool SpriteEnabled
    {
        set
        {
            if (m_SpriteEnabled == value) return;
            m_SpriteEnabled = value;
            if (Sprite != null)
            {
                if (value) Sprite.EnabledCounter++;
                else Sprite.EnabledCounter--;
            }
        }
        get { return m_SpriteEnabled; }
    }

    public bool SpriteOnScreen
    {
        // Same bookkeeping as SpriteEnabled, but for the sprite's OnScreenCounter.
        set
        {
            if (m_SpriteOnScreen == value) return;
            m_SpriteOnScreen = value;
            if (Sprite != null)
            {
                if (value) Sprite.OnScreenCounter++;
                else Sprite.OnScreenCounter--;
            }
        }
        get { return m_SpriteOnScreen; }
    }



    protected UIAtlasRect Sprite
    {
        // Detaching unsubscribes from the old sprite, decrements its link counter and removes any
        // enabled or on-screen share. Attaching does the mirror image on the new sprite. Assigning
        // the same reference does nothing, so counters are never double-counted.
        set
        {
            if (m_Sprite == value) return;
            if (m_Sprite != null)
            {
                m_Sprite.OnValidChanged -= OnSpriteUpdate;
                m_Sprite.LinkCounter--;
                if (SpriteEnabled) m_Sprite.EnabledCounter--;
                if (SpriteOnScreen) m_Sprite.OnScreenCounter--;
            }
            m_Sprite = value;
            if (value != null)
            {
                value.OnValidChanged += OnSpriteUpdate;
                value.LinkCounter++;
                if (SpriteEnabled) value.EnabledCounter++;
                if (SpriteOnScreen) value.OnScreenCounter++;
            }
        }
		get { return m_Sprite; }
	}

    /// <summary>
    /// True when there is no style, or the style is none; otherwise it needs a linked sprite that
    /// reports Valid.
    /// </summary>
    public bool ImageIsValid { get { return (ImageStyle != null && ImageStyle != UIStyle.none) ? (Sprite != null ? Sprite.Valid : false) : true; } }

    /// <summary>
    /// Expects a linked sprite; a sprite without an atlas yields a null texture.
    /// </summary>
    protected virtual Texture Texture { get { return Sprite.Atlas == null ? null : Sprite.Atlas.Texture; } }
    
    public UIStyle ImageStyle
	{
        get { return m_Style; }
        // Only a different style triggers a new sprite request.
        set { if (m_Style != value) { m_Style = value; UpdateSprite(); }; }
    }

    public UIStyleStateType State
    {
        get { return m_State; }
        // Re-requests the sprite only when the state actually changes, because each state can name
        // a different image.
        set { UIStyleStateType prev = m_State; m_State = value; if (m_State != prev) UpdateSprite(); }
    }

    /// <summary>
    /// Adds TouchDown so OnProcessEvent receives touches for hit testing.
    /// </summary>
    public override UIEventType SupportEvents { get { return base.SupportEvents | UIEventType.TouchDown; } }

	/// <summary>
	/// Unity calls this before a camera renders the object, so the shared material is configured
	/// for this image just before drawing.
	/// </summary>
	protected virtual void OnWillRenderObject()
	{
		if (m_MaterialDescr != null) m_MaterialDescr.Apply();
	}

    public virtual void Create(Rect _Rect, UIStyleStateType _StyleState, bool _IsFrame, UIStyle _Style, bool _AlwaysOnScreen = true, bool _SkinnedMesh = false)
    {
        // Fields are set before UpdateSprite because the request reads m_Style, m_State and the
        // suffix attribute.
        base.Create(_Rect);

        m_Style = _Style;
        m_IsFrame = _IsFrame;
        m_State = _StyleState;
        m_SkinnedMesh = _SkinnedMesh;
        if (m_SkinnedMesh) UpdateSkinnedMeshBones();
        if (m_Style != null)
        {
            // A none style still requests a sprite when its Normal state carries a SpriteRequest.
            if (m_Style != UIStyle.none || m_Style.StateNormal.SpriteRequest != null)
            {
                UpdateSprite();
            }
        }
        // If the atlas answered synchronously, the Sprite setter skipped the enabled share because
        // this flag was still false; setting it now adds that share exactly once.
        SpriteEnabled = true;
        if (_AlwaysOnScreen) SpriteOnScreen = true;

        // Removed again in DoDestroy; lets pixel-perfect images rebuild when the screen changes.
        UIRender.OnUpdateScreen += UpdateScreen;
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        SpriteEnabled = true;
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        SpriteEnabled = false;
    }

    public override void OnProcessEvent(UIEvent _Event)
    {
        // Returning early also skips base processing, so inactive or ignoring nodes pass nothing
        // on.
        if (ExtensionUINode.IsNULL(this) || !gameObject.activeSelf || IgnoreEvents) return;
        // Touches are tested only while a MeshFilter exists, that is, while something is drawn.
        if (_Event.ClearType == UIEventType.TouchDown && m_MeshFilter != null)
        {
            Vector2 pos = _Event.GetLocalPosition(transform);
            if (RectInLCS.Contains(pos))
            {
                // For a frame, a touch counts only when it falls outside the rectangle that
                // m_Style.Border.Remove gives for RectInLCS; plain images claim the whole rect.
                bool vert = m_IsFrame ? !m_Style.Border.Remove(RectInLCS).Contains(pos) : true;
                if (vert)
                {
                    SetHotControlAndFocusControl();
                    UseEvent(_Event);
                }
            }
        }
        base.OnProcessEvent(_Event);
    }

    protected override void DoAwake()
    {
        base.DoAwake();
        HasMeshes = true;
    }


    protected override void DoDestroy()
    {
        // With the style cleared, any UpdateScreen or UpdateMaterial call that happens during
        // teardown skips rebuilding and allocating.
        m_Style = null;
        base.DoDestroy();
        UIRender.OnUpdateScreen -= UpdateScreen;
        // The shared mesh is cleared rather than destroyed.
        if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null) m_MeshFilter.sharedMesh.Clear();

        if(m_MaterialDescr != null) UIRender.DeallocMaterial(m_MaterialDescr);
        m_MaterialDescr = null;

        // Goes through the property so the sprite's counters drop this image's shares.
        Sprite = null;

        // Cancels any atlas request still waiting, so no callback reaches the destroyed object.
        AtlasManager.instance.Unregister(OnSpriteUpdate);
    }

    /// <summary>
    /// Tints the existing vertex colors in place, then swaps shaders when opacity changes. For
    /// example, an RGB24 sprite at alpha 1 uses Opaque; fading it to 0.5 reallocates a Blend
    /// material, and returning to 1 reallocates Opaque. At alpha near 0 the renderer is switched
    /// off.
    /// </summary>
    public override void UpdateColor(Color _ColorParent)
    {
        base.UpdateColor(_ColorParent);
        Color color = GetObjectColor();
        if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null && m_Colors != null)
        {
            for (int i=0; i<m_Colors.Length; i++) m_Colors[i] = color;
            m_MeshFilter.sharedMesh.colors = m_Colors;
        }
        if(m_MaterialDescr != null && Sprite != null && m_Style != null && m_MaterialDescr is UISimpleMaterial)
        {
            UISimpleMaterial material = m_MaterialDescr as UISimpleMaterial;
            bool opaque = Sprite.Format == TextureFormat.RGB24 && Mathf.Approximately(color.a, 1.0f);
            if (material.ShaderType == UIShaderType.Opaque && !opaque) UpdateMaterial();
            else if (material.ShaderType == UIShaderType.Blend && opaque) UpdateMaterial();
        }
        if(m_MeshRenderer != null) m_MeshRenderer.enabled = !Mathf.Approximately(color.a, 0.0f);
    }

    protected override void UpdateSizes(Rect _Prev, Rect _New)
    {
        base.UpdateSizes(_Prev, _New);
        // Forced, so the corner bones are recreated at the new rectangle corners before the mesh
        // is rebuilt against them.
        if (m_SkinnedMesh) UpdateSkinnedMeshBones(true);
        BuildMesh();
    }

    public override void AttachAttribute(int _TypeID, UIAttribute _Attribute)
    {
        base.AttachAttribute(_TypeID, _Attribute);
        // The force-suffix attribute selects which sprite variant is requested, so it needs a new
        // request; other attributes only feed the material through GetAttributes.
        if (_TypeID == UIAttributeForceSuffix.ID) UpdateSprite();
        else UpdateMaterial();
    }

	public void ChangeReflectType(UIReflectType _ReflectType, UIStyleStateType _StyleStateType)
    {
        if (m_Style != null && m_Style.GetReflectType(_StyleStateType) != _ReflectType)
        {
            // Writes the reflect type into the style's state object in place, then re-requests the
            // sprite so the mesh is rebuilt with it.
            m_Style.GetStyleState(_StyleStateType).ReflectType = _ReflectType;
            UpdateSprite();
        }
    }

    public void DisablePixelPerfect()
    {
        if (m_DisablePP) return;
        m_DisablePP = true;
        // Rebuilds so every vertex gets the (1,0) uv2 flag.
        BuildMesh();
    }

    private UISuffix GetSuffix()
    {
        UIAttributeForceSuffix attribute = GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix;
        return attribute == null ? UISuffix.None : attribute.Suffix;
    }

	/// <summary>
	/// Only pixel-perfect styles depend on UICamera.pixelSize, so only they rebuild on screen
	/// updates.
	/// </summary>
	private void UpdateScreen() { if (m_Style != null && m_Style != UIStyle.none && m_Style.PixelPerfect) BuildMesh(); }

    private void UpdateMaterial()
    {
        // Always releases the old material; a new one is allocated only when a sprite, a real
        // style and a renderer are all present.
        if (m_MaterialDescr != null) UIRender.DeallocMaterial(m_MaterialDescr);
        m_MaterialDescr = null;
        if (Sprite != null && m_Style != null && m_Style != UIStyle.none && m_MeshRenderer != null)
        {
        	m_MaterialDescr = UIRender.AllocMaterial(LoadMaterial());
        	m_MeshRenderer.sharedMaterial = m_MaterialDescr.Material;
		}
    }

    private void UpdateTexCoords()
    {
        // Remaps the UVs stored from the last build into the current atlas rectangle without
        // touching geometry; it needs m_sUVs and m_dUVs from a prior build.
        if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null)
        {
            m_MeshFilter.sharedMesh.uv = BuildUVs(m_sUVs, GetUV());
        }
    }

    protected void UpdateSprite()
    {
        // Drops the material and sprite first, so nothing stays bound to the previous image while
        // the new request is pending.
        if (m_MaterialDescr != null) UIRender.DeallocMaterial(m_MaterialDescr);
        m_MaterialDescr = null;
        Sprite = null;

        // Unregistering before registering keeps at most one pending request per image.
        AtlasManager.instance.Unregister(OnSpriteUpdate);

        if (m_Style != null && (!string.IsNullOrEmpty(m_Style.GetStyleState(m_State).ImageName) || m_Style.GetStyleState(m_State).SpriteRequest != null))
        {
            UIStyleState style = m_Style.GetStyleState(m_State);
            // The sprite is delivered later through OnSpriteUpdate, not returned here.
            AtlasManager.instance.Register(style.ImageName, style.ScaleMode, style.SpriteRequest, OnSpriteUpdate, false, GetSuffix());
        }
        else
        {
            // With no image for this state, the mesh components are removed, unless the object is
            // already being destroyed.
            if (!Destroying)
            {
                if (m_MeshFilter != null) DestroyImmediate(m_MeshFilter);
                if (m_MeshRenderer != null) DestroyImmediate(m_MeshRenderer);
            }
        }
    }

    /// <summary>
    /// Reached both from AtlasManager and from the sprite's OnValidChanged event. The renderer
    /// shows only a valid sprite, the mesh is rebuilt only then, and listeners are notified in
    /// every case.
    /// </summary>
    protected virtual void OnSpriteUpdate(UIAtlasRect _Sprite)
    {
        Sprite = _Sprite;
        if (m_MeshRenderer != null)
        {
            m_MeshRenderer.enabled = Sprite != null && Sprite.Valid;
        }
        if (Sprite != null && Sprite.Valid) BuildMesh();
        if (OnSpriteStateChanged != null) OnSpriteStateChanged();
    }

    /// <summary>
    /// Bones are rebuilt when forced, missing, empty or when any entry is null. Old bone objects
    /// are destroyed, and four children are placed at the corners of RectInLCS in the index order
    /// SetBoneWeihgt expects. Each bind pose maps the object's space into its bone's space.
    /// </summary>
    private void UpdateSkinnedMeshBones(bool _Force = false)
    {
        bool vert = _Force || m_Bones == null || m_Bones.Length < 1;
        if (!vert)
        {
            for (int i = 0; i < m_Bones.Length; i++)
            {
                vert |= m_Bones[i] == null;
            }
        }
        if(vert && m_Bones != null )
        {
            for (int i = 0; i < m_Bones.Length; i++) if (m_Bones[i] != null) DestroyImmediate(m_Bones[i].gameObject);
            m_Bones = null;
        }
        if (vert)
        {
            m_Bones = new Transform[4];
            m_Bones[0] = new GameObject("top-left").transform;
            m_Bones[1] = new GameObject("top-right").transform;
            m_Bones[2] = new GameObject("bottom-left").transform;
            m_Bones[3] = new GameObject("bottom-right").transform;
            for (int i = 0; i < m_Bones.Length; i++) m_Bones[i].SetParent(transform, false);
            m_Bones[0].localPosition = new Vector3(RectInLCS.x, RectInLCS.y, 0.0f);
            m_Bones[1].localPosition = new Vector3(RectInLCS.xMax, RectInLCS.y, 0.0f);
            m_Bones[2].localPosition = new Vector3(RectInLCS.x, RectInLCS.yMax, 0.0f);
            m_Bones[3].localPosition = new Vector3(RectInLCS.xMax, RectInLCS.yMax, 0.0f);

            m_BindPoses = new Matrix4x4[4];
            for (int i = 0; i < m_Bones.Length; i++)
            {
                m_BindPoses[i] = m_Bones[i].worldToLocalMatrix * transform.localToWorldMatrix;
            }
            
        }

        // Only a SkinnedMeshRenderer receives bones; a plain MeshRenderer ignores this part.
        if (m_MeshRenderer != null && m_MeshRenderer is SkinnedMeshRenderer)
        {
            (m_MeshRenderer as SkinnedMeshRenderer).rootBone = transform;
            (m_MeshRenderer as SkinnedMeshRenderer).bones = m_Bones;
            if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null)
            {
                m_MeshFilter.sharedMesh.bindposes = m_BindPoses;
                (m_MeshRenderer as SkinnedMeshRenderer).sharedMesh = m_MeshFilter.sharedMesh;
            }
        }
    }

    private void SetSkinnedMeshBonesWeights(BoneWeight[] _Weights)
    {
        // Makes sure bones exist before weights are assigned; the weights must line up one-to-one
        // with the vertices just written.
        UpdateSkinnedMeshBones();

        if (m_MeshFilter != null && m_MeshFilter.sharedMesh != null)
        {
            m_MeshFilter.sharedMesh.boneWeights = _Weights;
        }
    }

    protected virtual void BuildMesh()
    {
        // Stays 0 when the sprite is missing or invalid, the bounding is empty, or the builder
        // produces nothing; every such case removes the mesh components below.
        int vertices = 0;

        if (m_Sprite != null && m_Sprite.Valid)
        {
            m_Bounding = ComputeBounding(RectInLCS, m_State, m_Style.GetScaleMode(m_State), m_Style);

            if (m_Bounding.width > 0.0f && m_Bounding.height > 0.0f)
            {
                // Components are added lazily, and the renderer type is fixed by m_SkinnedMesh at
                // creation time.
                if (m_MeshFilter == null) m_MeshFilter = gameObject.AddComponent<MeshFilter>();
                if (m_MeshRenderer == null)
                {
                    if (m_SkinnedMesh) m_MeshRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
                    else m_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
                }

                if (m_MeshFilter.sharedMesh == null)
                {
                    m_MeshFilter.sharedMesh = new Mesh();
                }

                // The material is refreshed on every rebuild, because the sprite, its format or
                // the color may have changed since the last one.
                UpdateMaterial();

                vertices = BuildMeshArrays();

                Color color = GetObjectColor();
                m_MeshRenderer.enabled = !Mathf.Approximately(color.a, 0.0f);
            }
        }

        if (vertices == 0)
        {
            if (!Destroying)
            {
                if (m_MeshFilter != null) DestroyImmediate(m_MeshFilter);
                if (m_MeshRenderer != null) DestroyImmediate(m_MeshRenderer);
            }
        }
        else UITools.LogMeshVertices(GetType(), vertices);
    }

    /// <summary>
    /// ScaleToFit example: rect 200x100 with a 50x50 sprite. Height becomes 50*(200/50)=200, which
    /// exceeds 100, so the size becomes 100x100 and is centred at x offset 50. ScaleToFill keeps
    /// 200x200 instead, centred at y offset -50, so it overflows the rect. PixelPerfect uses the
    /// sprite size placed by alignment. ScaleToFillCrop only shifts the rect. Every other mode
    /// returns the rect unchanged.
    /// </summary>
    private Rect ComputeBounding(Rect _Rect, UIStyleStateType _StyleState, UIScaleMode _ScaleMode, UIStyle _Style)
    {
        if (_ScaleMode == UIScaleMode.ScaleToFit)
        {
            if (Sprite == null) return _Rect;
            UISize sizes = GetSpriteSize(m_Style, m_State, GetSuffix());
            sizes.height = sizes.height * (_Rect.width / sizes.width);
            sizes.width = _Rect.width;
            if (sizes.height > _Rect.height)
            {
                sizes.width = sizes.width * (_Rect.height / sizes.height);
                sizes.height = _Rect.height;
            }
            return new Rect(_Rect.x + (_Rect.width - sizes.width) * 0.5f + _Style.ContentOffset.x, _Rect.y + (_Rect.height - sizes.height) * 0.5f + _Style.ContentOffset.y, sizes.width, sizes.height);
        }
        else if (_ScaleMode == UIScaleMode.PixelPerfect)
        {
            if (Sprite == null) return _Rect;
            UISize sizes = GetSpriteSize(m_Style, m_State, GetSuffix());

            return new Rect(UITools.GetHorzOffset(_Rect, sizes.width, _Style.Alignment) + _Style.ContentOffset.x,
                            UITools.GetVertOffset(_Rect, sizes.height, _Style.Alignment) + _Style.ContentOffset.y, sizes.width, sizes.height);
        }
        else if (_ScaleMode == UIScaleMode.ScaleToFill)
        {
            if (Sprite == null) return _Rect;
            UISize sizes = GetSpriteSize(m_Style, m_State, GetSuffix());
            sizes.height = sizes.height * (_Rect.width / sizes.width);
            sizes.width = _Rect.width;
            if (sizes.height < _Rect.height)
            {
                sizes.width = sizes.width * (_Rect.height / sizes.height);
                sizes.height = _Rect.height;
            }
            return new Rect(_Rect.x + (_Rect.width - sizes.width) * 0.5f + _Style.ContentOffset.x, _Rect.y + (_Rect.height - sizes.height) * 0.5f + _Style.ContentOffset.y, sizes.width, sizes.height);
        }
        else if (_ScaleMode == UIScaleMode.ScaleToFillCrop)
        {
            if (Sprite == null) return _Rect;
            return new Rect(_Rect.x + _Style.ContentOffset.x, _Rect.y + _Style.ContentOffset.y, _Rect.width, _Rect.height);
        }
        return _Rect;
    }

	/// <summary>
	/// StretchToFill and the fit, fill and crop modes share the nine-slice builder; the two tile
	/// modes have their own, and any other mode yields 0 vertices.
	/// </summary>
	private int BuildMeshArrays()
    {
        if (m_Style != null && (m_Style!=UIStyle.none || m_Style.StateNormal.SpriteRequest!=null) && Sprite != null)
        {
            UIScaleMode mode = m_Style.GetScaleMode(m_State);
            switch (mode)
            {
                case UIScaleMode.StretchToFill:
                case UIScaleMode.ScaleToFit:
                case UIScaleMode.PixelPerfect:
                case UIScaleMode.ScaleToFill:
                case UIScaleMode.ScaleToFillCrop: return BuildMeshArraysForScaleMode(mode);
                case UIScaleMode.RepeatedTile: return BuildMeshArraysForRepeatedTileMode();
                case UIScaleMode.MirroredTile: return BuildMeshArraysForMirroredTileMode();
            }
        }
        return 0;
    }

    /// <summary>
    /// Overridable hooks for the sprite's pixel rect, display size and atlas UV rect.
    /// </summary>
    protected virtual Rect GetPixelRect() { return Sprite.GetPixelRect(m_Style.Overflow); }

    protected virtual UISize GetSpriteSize(UIStyle _Style, UIStyleStateType _State, UISuffix _Suffix) { return _Style.GetSpriteSize(_State, _Suffix); }

    protected virtual Rect GetUV() { return Sprite.GetUV(m_Style.Overflow); }

    /// <summary>
    /// _Row is the column index and _Line the row index of the grid corner. Columns 0-1 bind to
    /// bones 0 or 2, columns 2-3 to bones 1 or 3, and rows 0-1 pick the first of each pair. Each
    /// vertex follows its nearest corner bone at full weight.
    /// </summary>
    private void SetBoneWeihgt(int _Row, int _Line, List<BoneWeight> _BoneWeights)
    {
        BoneWeight weight;
        weight = new BoneWeight();
        if(_Row < 2)
        {
            weight.boneIndex0 = _Line < 2 ? 0 : 2;
            weight.weight0 = 1.0f;
        }
        else
        {
            weight.boneIndex0 = _Line < 2 ? 1 : 3;
            weight.weight0 = 1.0f;
        }
        _BoneWeights.Add(weight);
    }

    /// <summary>
    /// Builds a nine-slice grid from 4 column edges and 4 row edges. Borders are given in sprite
    /// units and scale converts them to local units; it is 1 unless the style is pixel-perfect.
    /// </summary>
    private int BuildMeshArraysForScaleMode(UIScaleMode _ScaleMode)
    {
        Rect pixel_rect = GetPixelRect();
		RectOffs border = new RectOffs(m_Style.Border.left, m_Style.Border.right, m_Style.Border.top, m_Style.Border.bottom);
		float scale = m_Style.PixelPerfect ? Sprite.Scale / UICamera.pixelSize : 1.0f;

		// Crop first lays out the full ScaleToFill size, which may be larger than m_Bounding, and
		// clips it further down.
		Rect bounding = (_ScaleMode == UIScaleMode.ScaleToFillCrop) ? ComputeBounding(RectInLCS, m_State, UIScaleMode.ScaleToFill, m_Style) : m_Bounding;

        // Borders too large for the area shrink proportionally: border.horizontal 40 at scale 1 in
        // a width of 30 gives a factor of 0.75 for both left and right.
        if (border.horizontal * scale > bounding.width)
		{
			float scale_factor = bounding.width / (border.horizontal * scale);
			border.left = border.left * scale_factor;
			border.right = border.right * scale_factor;
		}

		if (border.vertical * scale > bounding.height)
		{
			float scale_factor = bounding.height / (border.vertical * scale);
			border.top = border.top * scale_factor;
			border.bottom = border.bottom * scale_factor;
		}

		float l = border.left;		
		float ml = bounding.width - border.horizontal * scale;
		float r = border.right;

		float t = border.top;
        float mt = bounding.height - border.vertical * scale;
        float b = border.bottom;

        // Width and height of the stretchable middle part of the sprite, in pixels.
        float s_ml = pixel_rect.width - border.horizontal * Sprite.Scale;
        float s_mt = pixel_rect.height - border.vertical * Sprite.Scale;

		float[] x = new float[] { bounding.x, bounding.x + l * scale, bounding.x + l * scale + ml, bounding.x + l * scale + ml + r * scale };
		float[] s_x = new float[] { 0.0f, l * Sprite.Scale, l * Sprite.Scale + s_ml, l * Sprite.Scale + s_ml + r * Sprite.Scale };
		float[] y = new float[] { bounding.y, bounding.y + t * scale, bounding.y + t * scale + mt, bounding.y + t * scale + mt + b * scale };
        // Listed from the full height down to 0, so the first vertex row samples the top of the
        // sprite.
        float[] s_y = new float[] { b * Sprite.Scale + s_mt + t * Sprite.Scale, b * Sprite.Scale + s_mt, b * Sprite.Scale, 0.0f };

        // Edges outside m_Bounding are pulled onto it, and each texture coordinate is interpolated
        // to match. For example, x0=-50, x1=50 and xMin=0 give t=0.5, so s_x[0] moves halfway
        // toward s_x[1].
        if (_ScaleMode == UIScaleMode.ScaleToFillCrop)
        {
            for (int i = 0; i < 3; i++)
            {
                if(x[i] < m_Bounding.xMin)
                {
                    s_x[i] = Mathf.Lerp(s_x[i], s_x[i + 1], Mathf.InverseLerp(x[i], x[i + 1], m_Bounding.xMin));
                    x[i] = m_Bounding.xMin;
                }
                if(x[i+1] > m_Bounding.xMax)
                {
                    s_x[i + 1] = Mathf.Lerp(s_x[i], s_x[i + 1], Mathf.InverseLerp(x[i], x[i + 1], m_Bounding.xMax));
                    x[i + 1] = m_Bounding.xMax;
                }

                if(y[i] < m_Bounding.yMin)
                {
                    s_y[i] = Mathf.Lerp(s_y[i], s_y[i + 1], Mathf.InverseLerp(y[i], y[i + 1], m_Bounding.yMin));
                    y[i] = m_Bounding.yMin;
                }
                if(y[i+1] > m_Bounding.yMax)
                {
                    s_y[i + 1] = Mathf.Lerp(s_y[i], s_y[i + 1], Mathf.InverseLerp(y[i], y[i + 1], m_Bounding.yMax));
                    y[i + 1] = m_Bounding.yMax;
                }
            }
        }

        // Converts pixel offsets to 0..1 coordinates within the sprite's pixel rect.
        for (int i=0; i<4; i++)
        {
            s_x[i] = s_x[i] / pixel_rect.width;
            s_y[i] = s_y[i] / pixel_rect.height;
        }

		List<Vector4> grid = new List<Vector4>();
        List<BoneWeight> weights = new List<BoneWeight>();

        int has_mid_x = -1;
        int mid_y = -1;

        // Adds one row of vertices at y[_line], skipping zero-width columns. has_mid_x becomes the
        // index of the middle cell within that row: 1 when all columns are present, 0 when the
        // left border has zero width.
        Action<int> add_line = delegate (int _line)
        {
            int on = grid.Count;
            for (int or = 1; or < 4; or++)
            {
                if (x[or] > x[or - 1])
                {
                    if (grid.Count == on)
                    {
                        grid.Add(new Vector4(x[or - 1], y[_line], s_x[or - 1], s_y[_line]));
                        SetBoneWeihgt(or - 1, _line, weights);
                    }
                    grid.Add(new Vector4(x[or], y[_line], s_x[or], s_y[_line]));
                    SetBoneWeihgt(or, _line, weights);

                    if (or == 2)
                    {
                        has_mid_x = grid.Count - on - 2;
                    }
                }
            }
        };

        int rows = 0;
		// Zero-height bands are skipped; the first non-empty band also adds its top line. mid_y
		// records which row holds the middle band.
		for (int or = 1; or < 4; or ++)
		{
			if (y[or] > y[or - 1])
            {
                if (grid.Count == 0) add_line(or - 1);
                add_line(or);
				rows++;

                if (or == 2)
                {
                    mid_y = rows - 1;
                }
			}
		}

		if (grid.Count > 0)
		{
			// Cells per row: a full 4x4 grid has 16/(3+1)-1 = 3.
			int line = (grid.Count / (rows + 1)) - 1;

			m_Colors = new Color[grid.Count];
			m_dUVs = new Vector2[grid.Count];
            m_dUV2s = new Vector2[grid.Count];
            m_sUVs = new Vector2[grid.Count];

			Vector3[] vertices = new Vector3[grid.Count];
			int[] triangles = new int[rows * line * 6];

			Color color = GetObjectColor();

            for (int i = 0; i < grid.Count; i++)
            {
                vertices[i] = new Vector3(grid[i].x, grid[i].y, 0.0f);
                m_Colors[i] = color;
                m_sUVs[i] = new Vector2(grid[i].z, grid[i].w);
                // Every vertex gets the same uv2 flag, taken from m_DisablePP.
                m_dUV2s[i] = m_DisablePP ? Vector2.right : Vector2.zero;
            }

			// Mirrors the geometry inside m_Bounding while the UVs stay put, which flips the
			// displayed image.
			Reflect(m_Style.GetReflectType(m_State), vertices);

			for (int or = 0; or < rows; or ++)
			{
				for (int ln = 0; ln < line; ln ++)
				{
                    // The middle cell of a frame gets six copies of one index, so its triangles
                    // have zero area and nothing is drawn.
                    if (m_IsFrame && has_mid_x == ln && mid_y == or)
                    {
                        triangles[(or * line + ln) * 6] = or * (line + 1) + ln;
                        triangles[(or * line + ln) * 6 + 1] = or * (line + 1) + ln;
                        triangles[(or * line + ln) * 6 + 2] = or * (line + 1) + ln;
                        triangles[(or * line + ln) * 6 + 3] = or * (line + 1) + ln;
                        triangles[(or * line + ln) * 6 + 4] = or * (line + 1) + ln;
                        triangles[(or * line + ln) * 6 + 5] = or * (line + 1) + ln;
                    }
                    else
                    {
                        // Vertex (row, col) has index row*(line+1)+col, and each cell becomes two
                        // triangles over its four corners.
                        triangles[(or * line + ln) * 6] = or * (line + 1) + ln;
                        triangles[(or * line + ln) * 6 + 1] = or * (line + 1) + ln + (line + 1);
                        triangles[(or * line + ln) * 6 + 2] = or * (line + 1) + ln + 1;
                        triangles[(or * line + ln) * 6 + 3] = or * (line + 1) + ln + 1;
                        triangles[(or * line + ln) * 6 + 4] = or * (line + 1) + ln + (line + 1);
                        triangles[(or * line + ln) * 6 + 5] = or * (line + 1) + ln + (line + 1) + 1;
                    }
				}
			}

			// Clearing first drops the old triangles, so assigning fewer vertices cannot leave
			// indices out of range.
			m_MeshFilter.sharedMesh.Clear();
			m_MeshFilter.sharedMesh.vertices = vertices;
            m_MeshFilter.sharedMesh.uv = BuildUVs(m_sUVs, GetUV());
            m_MeshFilter.sharedMesh.uv2 = m_dUV2s;
            m_MeshFilter.sharedMesh.colors = m_Colors;
			m_MeshFilter.sharedMesh.triangles = triangles;
			// Bounds come from m_Bounding instead of being recalculated from the vertices.
			m_MeshFilter.sharedMesh.bounds = new Bounds(m_Bounding.center, new Vector3(m_Bounding.width, m_Bounding.height, 0.0f));

            if (m_SkinnedMesh)
            {
                // weights gained one entry per grid vertex in the same order, so they match the
                // vertex array.
                SetSkinnedMeshBonesWeights(weights.ToArray());
            }

			return vertices.Length;
		}

        return 0;
	}

	/// <summary>
	/// Tile size is the sprite's pixel size divided by scale, and the tile counts round up. For
	/// example, bounding width 250 with 100-wide tiles gives 3 columns, and the last one is clipped
	/// to 50 with uv.width 0.5.
	/// </summary>
	private int BuildMeshArraysForRepeatedTileMode()
	{
		Rect pixel_rect = GetPixelRect();
        float scale = m_Style.PixelPerfect ? UICamera.pixelSize : Sprite.Scale;
        float width = pixel_rect.width / scale;
		float height = pixel_rect.height / scale;
		int line = Mathf.CeilToInt(m_Bounding.width / width);
		int rows = Mathf.CeilToInt(m_Bounding.height / height);
		int length = rows * line * 4;

		Vector3[] vertices = new Vector3[length];
		m_Colors = new Color[length];
        m_sUVs = new Vector2[length];
        m_dUVs = new Vector2[length];
        m_dUV2s = new Vector2[length];

        int[] triangles = new int[rows * line * 6];

		Color color = GetObjectColor();

		for (int ln = 0; ln < line; ln++)
        {
            for (int or = 0; or < rows; or++)
            {
                int i = ln + or * line;

                Rect uv = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

                // Each tile has its own four vertices, so neighbouring tiles never share UVs.
                vertices[i * 4] = new Vector3(m_Bounding.x + ln * width, m_Bounding.y + or * height, 0.0f);
                vertices[i * 4 + 1] = new Vector3(m_Bounding.x + ln * width, m_Bounding.y + (or + 1) * height, 0.0f);
                vertices[i * 4 + 2] = new Vector3(m_Bounding.x + (ln + 1) * width, m_Bounding.y + (or + 1) * height, 0.0f);
                vertices[i * 4 + 3] = new Vector3(m_Bounding.x + (ln + 1) * width, m_Bounding.y + or * height, 0.0f);

                if (vertices[i * 4 + 2].x > m_Bounding.xMax)
                {
                    uv.width = (m_Bounding.xMax - vertices[i * 4].x) / width;
                    vertices[i * 4 + 2].x = m_Bounding.xMax;
                    vertices[i * 4 + 3].x = m_Bounding.xMax;
                }
                // A clipped height keeps the part of the tile next to its lower y edge, which
                // samples v from 1-y up to 1.
                if (vertices[i * 4 + 1].y > m_Bounding.yMax)
                {
                    float y = (m_Bounding.yMax - vertices[i * 4].y) / height;
                    uv.height = y;
                    uv.y = 1.0f - y;
                    vertices[i * 4 + 1].y = m_Bounding.yMax;
                    vertices[i * 4 + 2].y = m_Bounding.yMax;
                }

				m_Colors[i * 4] = m_Colors[i * 4 + 1] = m_Colors[i * 4 + 2] = m_Colors[i * 4 + 3] = color;

				m_sUVs[i * 4] = new Vector3(uv.xMin, uv.yMax, 0.0f);
                m_sUVs[i * 4 + 1] = new Vector3(uv.xMin, uv.yMin, 0.0f);
                m_sUVs[i * 4 + 2] = new Vector3(uv.xMax, uv.yMin, 0.0f);
                m_sUVs[i * 4 + 3] = new Vector3(uv.xMax, uv.yMax, 0.0f);
                m_dUV2s[i * 4] = m_dUV2s[i * 4 + 1] = m_dUV2s[i * 4 + 2] = m_dUV2s[i * 4 + 3] = m_DisablePP ? Vector2.right : Vector2.zero;

                // Two triangles per tile: corners (0,1,3) and (3,1,2).
                triangles[i * 6] = i * 4;
                triangles[i * 6 + 1] = i * 4 + 1;
                triangles[i * 6 + 2] = i * 4 + 3;

				triangles[i * 6 + 3] = i * 4 + 3;
                triangles[i * 6 + 4] = i * 4 + 1;
                triangles[i * 6 + 5] = i * 4 + 2;
            }
        }

        Reflect(m_Style.GetReflectType(m_State), vertices);

        m_MeshFilter.sharedMesh.Clear();
        m_MeshFilter.sharedMesh.vertices = vertices;
		m_MeshFilter.sharedMesh.uv = BuildUVs(m_sUVs, GetUV());
		m_MeshFilter.sharedMesh.uv2 = m_dUV2s;
		m_MeshFilter.sharedMesh.colors = m_Colors;
        m_MeshFilter.sharedMesh.triangles = triangles;
        m_MeshFilter.sharedMesh.bounds = new Bounds(m_Bounding.center, new Vector3(m_Bounding.width, m_Bounding.height, 0.0f));

		return vertices.Length;
	}

    /// <summary>
    /// Uses one shared vertex grid whose U and V alternate between 0 and 1 per column and per row,
    /// so neighbouring tiles are drawn mirrored.
    /// </summary>
    private int BuildMeshArraysForMirroredTileMode()
    {
        Rect pixel_rect = GetPixelRect();
        float scale = m_Style.PixelPerfect ? UICamera.pixelSize : Sprite.Scale;
        float width = pixel_rect.width / scale;
        float height = pixel_rect.height / scale;
        int line = Mathf.CeilToInt(m_Bounding.width / width);
        int rows = Mathf.CeilToInt(m_Bounding.height / height);
        int length = rows * line * 4;

        Vector3[] vertices = new Vector3[length];
        m_Colors = new Color[length];
        m_sUVs = new Vector2[length];
        m_dUVs = new Vector2[length];
        m_dUV2s = new Vector2[length];

        int[] triangles = new int[rows * line * 6];

        Color color = GetObjectColor();

        for (int y = 0; y <= rows; y++)
        {
            for (int x = 0; x <= line; x++)
            {
                int i = y * (line + 1) + x;

                vertices[i] = new Vector3(m_Bounding.xMin + x * width, m_Bounding.yMin + y * height, 0.0f);
                m_Colors[i] = color;
                m_sUVs[i] = new Vector2(0 == x % 2 ? 0 : 1, 0 == y % 2 ? 1 : 0);
                m_dUV2s[i] = m_DisablePP ? Vector2.right : Vector2.zero;

                // Inner vertices start cells; only the last column or row can lie beyond
                // m_Bounding, and those vertices are clipped here.
                if (x < line && y < rows)
                {
                    int j = (y * line + x) * 6;

                    triangles[j] = i;
                    triangles[j + 1] = i + (line + 1);
                    triangles[j + 2] = i + 1;

                    triangles[j + 3] = i + 1;
                    triangles[j + 4] = i + (line + 1);
                    triangles[j + 5] = i + (line + 1) + 1;
                }
                else
                {
                    if (vertices[i].x > m_Bounding.xMax)
                    {
                        // w is the fraction of the last tile that is kept. With 100-wide tiles and
                        // a width of 250, the edge at 300 gives w=0.5, and u lerps from 0 to 1 to
                        // 0.5.
                        float w = Mathf.Clamp01(1.0f - (vertices[i].x - m_Bounding.xMax) / width);
                        vertices[i].x = m_Bounding.xMax;
                        m_sUVs[i].x = Mathf.Lerp(Mathf.Abs(m_sUVs[i].x - 1.0f), m_sUVs[i].x, w);
                    }
                    if (vertices[i].y > m_Bounding.yMax)
                    {
                        float h = Mathf.Clamp01(1.0f - (vertices[i].y - m_Bounding.yMax) / height);
                        vertices[i].y = m_Bounding.yMax;
                        m_sUVs[i].y = Mathf.Lerp(Mathf.Abs(m_sUVs[i].y - 1.0f), m_sUVs[i].y, h);
                    }
                }
            }
        }

        Reflect(m_Style.GetReflectType(m_State), vertices);

        m_MeshFilter.sharedMesh.Clear();
        m_MeshFilter.sharedMesh.vertices = vertices;
        m_MeshFilter.sharedMesh.uv = BuildUVs(m_sUVs, GetUV());
        m_MeshFilter.sharedMesh.uv2 = m_dUV2s;
        m_MeshFilter.sharedMesh.colors = m_Colors;
        m_MeshFilter.sharedMesh.triangles = triangles;
        m_MeshFilter.sharedMesh.bounds = new Bounds(m_Bounding.center, new Vector3(m_Bounding.width, m_Bounding.height, 0.0f));

        return vertices.Length;
    }

    /// <summary>
    /// Maps normalized coordinates into the atlas rectangle: with rect (0.5,0.25,0.25,0.25), (1,0)
    /// becomes (0.75,0.25). Writes into the shared m_dUVs buffer and returns it.
    /// </summary>
    protected Vector2[] BuildUVs(Vector2[] _Source, Rect _UVs)
    {
        for (int i=0; i<_Source.Length; i++)
        {
            m_dUVs[i] = new Vector2(_Source[i].x * _UVs.width + _UVs.x, _Source[i].y * _UVs.height + _UVs.y);
        }
        return m_dUVs;
    }

    /// <summary>
    /// Mirrors about the centre of m_Bounding: with xMin 0 and xMax 100, x 20 becomes 80. Any other
    /// reflect type leaves the vertices unchanged.
    /// </summary>
    private void Reflect(UIReflectType _Reflect, Vector3[] _Vertices)
    {
        switch (_Reflect)
        {
            case UIReflectType.Horizontal:
                {
                    for (int i = 0; i < _Vertices.Length; i++) _Vertices[i].x = m_Bounding.xMax - _Vertices[i].x + m_Bounding.xMin;
                }
                break;
            case UIReflectType.Vertical:
                {
                    for (int i = 0; i < _Vertices.Length; i++) _Vertices[i].y = m_Bounding.yMax - _Vertices[i].y + m_Bounding.yMin;
                }
                break;
        }
    }

    private Color GetObjectColor()
    {
        // The node's final color is multiplied by the style's color mask for the current state.
        return m_Style != null ? GetColorFinal() * (m_Style.GetColorMask(m_State)) : GetColorFinal();
    }

    protected virtual UIMaterial LoadMaterial()
    {
        Color color = GetObjectColor();
        // The Opaque shader is used only for an RGB24 sprite at full alpha; everything else
        // blends.
        bool opaque = Sprite.Format == TextureFormat.RGB24 && Mathf.Approximately(color.a, 1.0f);
		return new UISimpleMaterial(opaque ? UIShaderType.Opaque : UIShaderType.Blend, Texture, GetAttributes());		
	}
}
