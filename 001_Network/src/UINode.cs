using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The base of the UI: a node of the UI tree, built in code (x right, y down). A node created with a
/// rect sits at the rect's top-left in its parent (its origin); its own rect (RectInLCS) and its
/// children's rects are relative to that origin. Offset moves the node (and its children) on top of it.
/// Colour and alpha are inherited down the tree, attributes can be enabled on a node and its subtree.
/// </summary>
[AddComponentMenu("UI/Node")]
public class UINode : MonoBehaviour
{
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	private static int s_UniqueID = 0;

	/// <summary>
	/// The standard SD screen rect (480 x 320 points).
	/// </summary>
	protected static readonly Rect KRectXSDStandard = new Rect(0f, 0f, 480f, 320f);

	private Rect m_Rect;
	private Vector2 m_Origin;
	private Color m_Color = Color.white;
	private Color m_ColorFinal = Color.white;
	private bool m_IgnoreEvents = false;
	private bool m_Destroying = false;
	private bool m_Awoken = false;
	private int m_UniqueID = 0;
	private bool m_LayerVisible = true;
	private bool m_Enabled = true;
	private UIAttribute[] m_Attributes = null;
	private UIOptimizeStrategy m_OptimizeStrategy = UIOptimizeStrategy.Follow;
	private RectOffs m_TouchOffset = new RectOffs(0f, 0f, 0f, 0f);
	private bool m_StoreRectUpdater = true;
	private bool m_BoundToChildren;

	/// <summary>Called when the node is removed (before it is destroyed).</summary>
	public event Action<UINode> OnRemove;

	/// <summary>Called after the rect of the node changed its size or place.</summary>
	public event Action OnChangeSize;

	#endregion
	// -------------------------------------------------------------------------
	#region Create
	// -------------------------------------------------------------------------

	/// <summary>
	/// Creates a plain node (a group) under the parent. With storeRectUpdater the node follows the
	/// size changes of its parent.
	/// </summary>
	public static UINode Create(UINode parent, string id, Rect rect, bool storeRectUpdater = true)
	{
		UINode node = UITools.CreateObject<UINode>(parent, id);
		node.m_StoreRectUpdater = storeRectUpdater;
		node.Create(rect);
		return node;
	}

	/// <summary>Places a node made by UITools.CreateObject at the rect's top-left; RectInLCS is (0, 0, size).</summary>
	public virtual void Create(Rect _Rect)
	{
		EnsureAwake();
		Vector2 offset = Offset;
		m_Origin = _Rect.position;
		Offset = offset;
		RectInLCS = new Rect(0f, 0f, _Rect.width, _Rect.height);
	}

	/// <summary>Creates a component object as a child of this node.</summary>
	public T CreateObject<T>(string _ID) where T : UINode
	{
		return UITools.CreateObject<T>(this, _ID);
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Lifecycle
	// -------------------------------------------------------------------------

	private void Awake() { EnsureAwake(); }

	private void EnsureAwake()
	{
		if (m_Awoken) return;
		m_Awoken = true;
		m_UniqueID = ++s_UniqueID;
		UIRender.EnsureInstance();
		UINode parent = Parent;
		if (parent != null)
		{
			// Attributes of the parent that are recursive reach the new child.
			UIAttribute[] attributes = parent.m_Attributes;
			if (attributes != null)
			{
				for (int i = 0; i < attributes.Length; i++)
				{
					if (attributes[i] != null && attributes[i].Recursive) AttachAttribute(i, attributes[i]);
				}
			}
			m_ColorFinal = m_Color * parent.GetColorFinal();
		}
		DoAwake();
	}

	private void OnEnable() { EnsureAwake(); DoEnable(); }
	private void OnDisable() { DoDisable(); }
	private void Update() { DoUpdate(); }
	private void OnDestroy()
	{
		m_Destroying = true;
		DoDestroy();
	}

	/// <summary>Called once when the node is made.</summary>
	protected virtual void DoAwake() { }
	/// <summary>Called when the node is destroyed.</summary>
	protected virtual void DoDestroy()
	{
		if (UIRender.HotControl == m_UniqueID && m_UniqueID != 0) UIRender.HotControl = 0;
	}
	/// <summary>Called when the node becomes active.</summary>
	protected virtual void DoEnable() { }
	/// <summary>Called when the node becomes inactive.</summary>
	protected virtual void DoDisable() { }
	/// <summary>Called every frame while active.</summary>
	protected virtual void DoUpdate() { }

	/// <summary>The node was asked to be removed or is being destroyed.</summary>
	public bool Destroying { get { return m_Destroying; } }

	/// <summary>Whether IsNULL should count this node as gone.</summary>
	public virtual bool IsNeedToBeNULL() { return m_Destroying; }

	/// <summary>Removes the node (and its subtree) at once.</summary>
	public void Remove() { Remove(-1f); }

	/// <summary>Removes the node: animated, it first fades out over 0.25 s; otherwise at once.</summary>
	public void Remove(bool _Animated) { Remove(_Animated ? 0.25f : -1f); }

	/// <summary>Removes the node; a positive time first fades it out over that many seconds.</summary>
	public void Remove(float _FadeTime)
	{
		if (m_Destroying) return;
		if (_FadeTime > 0f && gameObject.activeInHierarchy)
		{
			StartCoroutine(FadeAndRemove(_FadeTime));
			return;
		}
		m_Destroying = true;
		if (OnRemove != null)
		{
			Action<UINode> handler = OnRemove;
			OnRemove = null;
			handler(this);
		}
		MarkDestroying(transform);
		Destroy(gameObject);
	}

	private System.Collections.IEnumerator FadeAndRemove(float _Time)
	{
		float start = Alpha;
		float t = 0f;
		while (t < _Time)
		{
			t += Time.deltaTime;
			SetAlpha(Mathf.Lerp(start, 0f, t / _Time));
			yield return null;
		}
		Remove(-1f);
	}

	private static void MarkDestroying(Transform _Transform)
	{
		foreach (Transform child in _Transform)
		{
			UINode node = child.GetComponent<UINode>();
			if (node != null) node.m_Destroying = true;
			MarkDestroying(child);
		}
	}

	/// <summary>Removes every child node.</summary>
	public void RemoveAllNodes()
	{
		foreach (UINode child in GetChilds()) child.Remove();
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Tree
	// -------------------------------------------------------------------------

	/// <summary>A number unique to this node (used for the hot and focus controls).</summary>
	public int UniqueID { get { EnsureAwake(); return m_UniqueID; } }

	/// <summary>The parent node, or null for a root.</summary>
	public UINode Parent
	{
		get
		{
			Transform p = transform.parent;
			return p == null ? null : p.GetComponent<UINode>();
		}
		set
		{
			if (value != null) value.LinkChild(this);
			else UnlinkFromParent();
		}
	}

	/// <summary>The node that holds the content of this one (itself for a plain node).</summary>
	public virtual UINode ContentNode { get { return this; } }

	/// <summary>Moves a node under this one; its rect stays in the same local numbers.</summary>
	public virtual void LinkChild(UINode _Child)
	{
		if (_Child == null) return;
		_Child.transform.SetParent(transform, false);
		_Child.UpdateColor(GetColorFinal());
		if (m_Attributes != null)
		{
			for (int i = 0; i < m_Attributes.Length; i++)
			{
				if (m_Attributes[i] != null && m_Attributes[i].Recursive) _Child.AttachAttribute(i, m_Attributes[i]);
			}
		}
	}

	/// <summary>Takes a child out of this node; it becomes a root.</summary>
	public virtual void UnlinkChild(UINode _Child)
	{
		if (_Child == null || _Child.transform.parent != transform) return;
		_Child.UnlinkFromParent();
	}

	private void UnlinkFromParent()
	{
		transform.SetParent(null, false);
		UpdateColor(Color.white);
	}

	/// <summary>The direct child nodes, in drawing order.</summary>
	public List<UINode> GetChilds()
	{
		List<UINode> list = new List<UINode>();
		foreach (Transform child in transform)
		{
			UINode node = child.GetComponent<UINode>();
			if (node != null && !node.m_Destroying) list.Add(node);
		}
		return list;
	}

	/// <summary>No child nodes.</summary>
	public bool IsEmpty { get { return GetChilds().Count == 0; } }

	#endregion
	// -------------------------------------------------------------------------
	#region Rects
	// -------------------------------------------------------------------------

	/// <summary>The rect in the node's own local coordinate system (relative to its origin).</summary>
	public virtual Rect RectInLCS
	{
		get { return m_Rect; }
		set
		{
			if (m_Rect == value) return;
			Rect prev = m_Rect;
			m_Rect = value;
			// Children made with storeRectUpdater keep their place on the rect when it moves (a pivot recentred on its frame).
			Vector2 shift = value.position - prev.position;
			if (shift != Vector2.zero && !m_BoundToChildren)
				foreach (UINode child in GetChilds())
					if (child.m_StoreRectUpdater) child.Rect = new Rect(child.Rect.position + shift, child.Rect.size);
			UpdateSizes(prev, value);
			if (OnChangeSize != null) OnChangeSize();
		}
	}

	/// <summary>The rect in the parent's coordinates: RectInLCS moved by the origin and Offset; setting it moves the origin.</summary>
	public virtual Rect Rect
	{
		get { Vector3 p = transform.localPosition; return new Rect(m_Rect.x + p.x, m_Rect.y + p.y, m_Rect.width, m_Rect.height); }
		set
		{
			Vector2 offset = Offset;
			m_Origin = new Vector2(value.x - m_Rect.x, value.y - m_Rect.y) - offset;
			Offset = offset;
			RectInLCS = new Rect(m_Rect.x, m_Rect.y, value.width, value.height);
		}
	}

	/// <summary>The rect in world (screen points) coordinates; setting it sets RectInLCS to the same place.</summary>
	public Rect RectInWCS
	{
		get
		{
			Vector3 min = transform.TransformPoint(new Vector3(m_Rect.xMin, m_Rect.yMin, 0f));
			Vector3 max = transform.TransformPoint(new Vector3(m_Rect.xMax, m_Rect.yMax, 0f));
			return Rect.MinMaxRect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y));
		}
		set
		{
			Vector3 min = transform.InverseTransformPoint(new Vector3(value.xMin, value.yMin, 0f));
			Vector3 max = transform.InverseTransformPoint(new Vector3(value.xMax, value.yMax, 0f));
			RectInLCS = Rect.MinMaxRect(Mathf.Min(min.x, max.x), Mathf.Min(min.y, max.y), Mathf.Max(min.x, max.x), Mathf.Max(min.y, max.y));
		}
	}

	/// <summary>How far the node (with its children) is moved from its origin inside its parent.</summary>
	public Vector2 Offset
	{
		get { Vector3 p = transform.localPosition; return new Vector2(p.x - m_Origin.x, p.y - m_Origin.y); }
		set
		{
			Vector3 p = transform.localPosition;
			Vector2 to = m_Origin + value;
			if (p.x == to.x && p.y == to.y) return;
			transform.localPosition = new Vector3(to.x, to.y, p.z);
		}
	}

	/// <summary>
	/// Puts the node's origin at the centre of its rect, which stays in place (a node laid out and scaled
	/// about its middle, e.g. a board); children made with storeRectUpdater keep their places, and those
	/// over the whole rect share the new origin.
	/// </summary>
	public void CentreOrigin()
	{
		Rect rect = Rect;
		RectInLCS = new Rect(-rect.width / 2f, -rect.height / 2f, rect.width, rect.height);
		Rect = rect;
		foreach (UINode child in GetChilds())
			if (child.Rect == RectInLCS) child.CentreOrigin();
	}

	/// <summary>Extra margins around the rect where touches still count.</summary>
	public RectOffs TouchOffset
	{
		get { return m_TouchOffset; }
		set { m_TouchOffset = value ?? new RectOffs(0f, 0f, 0f, 0f); }
	}

	/// <summary>Whether a world point hits the node's rect (with TouchOffset).</summary>
	public bool HitTest(Vector2 _WorldPoint)
	{
		Vector3 local = transform.InverseTransformPoint(new Vector3(_WorldPoint.x, _WorldPoint.y, 0f));
		return m_TouchOffset.Add(m_Rect).Contains(new Vector2(local.x, local.y));
	}

	/// <summary>
	/// Called when RectInLCS changed; children keep their rects (subclasses that lay their children
	/// out override it).
	/// </summary>
	protected virtual void UpdateSizes(Rect _Prev, Rect _New) { }

	/// <summary>The node was made to follow its parent's size changes (UINode.Create's storeRectUpdater).</summary>
	public bool StoreRectUpdater { get { return m_StoreRectUpdater; } }

	/// <summary>Makes RectInLCS the bounding rect of the children (their Rect).</summary>
	public void ApplyBoundChildRectToSelf()
	{
		ApplyBoundChildRectToSelf(new Vector2(float.MaxValue, float.MaxValue), new Vector2(float.MinValue, float.MinValue));
	}

	/// <summary>Makes RectInLCS the bounding rect of the children; with _ActiveOnly only active ones count.</summary>
	public void ApplyBoundChildRectToSelf(bool _ActiveOnly)
	{
		ApplyBoundChildRectToSelf(new Vector2(float.MaxValue, float.MaxValue), new Vector2(float.MinValue, float.MinValue), _ActiveOnly);
	}

	/// <summary>Makes RectInLCS the bounding rect of the children and the given min / max points.</summary>
	public void ApplyBoundChildRectToSelf(Vector2 _Min, Vector2 _Max, bool _ActiveOnly = false)
	{
		Vector2 min = _Min;
		Vector2 max = _Max;
		foreach (UINode child in GetChilds())
		{
			if (_ActiveOnly && !child.gameObject.activeSelf) continue;
			Rect r = child.Rect;
			min = Vector2.Min(min, new Vector2(r.xMin, r.yMin));
			max = Vector2.Max(max, new Vector2(r.xMax, r.yMax));
		}
		if (min.x > max.x) { min.x = max.x = (min.x == float.MaxValue ? m_Rect.x : min.x); }
		if (min.y > max.y) { min.y = max.y = (min.y == float.MaxValue ? m_Rect.y : min.y); }
		if (min.x == float.MaxValue || min.x == float.MinValue) min.x = max.x = m_Rect.x;
		if (min.y == float.MaxValue || min.y == float.MinValue) min.y = max.y = m_Rect.y;
		// The children make the bound: they stay where they are.
		m_BoundToChildren = true;
		RectInLCS = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		m_BoundToChildren = false;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Colour
	// -------------------------------------------------------------------------

	/// <summary>The node's own colour; the drawn colour is multiplied by the parents'.</summary>
	public virtual Color Color
	{
		get { return m_Color; }
		set { m_Color = value; UpdateColor(ParentColorFinal()); }
	}

	/// <summary>The node's own alpha; inherited down the tree.</summary>
	public float Alpha
	{
		get { return m_Color.a; }
		set { if (m_Color.a == value) return; m_Color.a = value; UpdateColor(ParentColorFinal()); }
	}

	/// <summary>Sets the node's own alpha.</summary>
	public void SetAlpha(float _Alpha) { Alpha = _Alpha; }

	/// <summary>The colour the node is drawn with: its own times its parents' (and colour attributes).</summary>
	public Color GetColorFinal() { return m_ColorFinal; }

	private Color ParentColorFinal()
	{
		UINode parent = Parent;
		return parent != null ? parent.GetColorFinal() : Color.white;
	}

	/// <summary>Takes the parent's final colour and passes the new final colour down.</summary>
	public virtual void UpdateColor(Color _ColorParent)
	{
		Color c = m_Color * _ColorParent;
		UIAttributeColor attribute = GetAttribute(UIAttributeColor.ID) as UIAttributeColor;
		if (attribute != null && attribute.Root == this) c = c * attribute.Value;
		m_ColorFinal = c;
		foreach (UINode child in GetChilds()) child.UpdateColor(c);
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Activity
	// -------------------------------------------------------------------------

	/// <summary>Activates the node.</summary>
	public void Enable() { gameObject.SetActive(true); }

	/// <summary>Deactivates the node (and so its subtree).</summary>
	public void Disable() { gameObject.SetActive(false); }

	/// <summary>Whether the node itself is active.</summary>
	public bool IsActiveSelf { get { return gameObject.activeSelf; } }

	/// <summary>
	/// The node's enabled look (e.g. the picked chip, the lit row); it does not hide the node,
	/// which Enable/Disable do.
	/// </summary>
	public bool Enabled
	{
		get { return m_Enabled; }
		set { m_Enabled = value; }
	}

	/// <summary>Shows or hides the node's drawing without changing its activity.</summary>
	public void SetLayerVisibility(bool _Visible) { m_LayerVisible = _Visible; }

	/// <summary>Whether the node's drawing is shown (SetLayerVisibility).</summary>
	public bool LayerVisible { get { return m_LayerVisible; } }

	/// <summary>The node draws meshes of its own.</summary>
	public bool HasMeshes { get; set; }

	/// <summary>How the node's drawing is batched with its parent.</summary>
	public UIOptimizeStrategy OptimizeStrategy
	{
		get { return m_OptimizeStrategy; }
		set { m_OptimizeStrategy = value; }
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Attributes
	// -------------------------------------------------------------------------

	/// <summary>Enables an attribute by its type id on this node (recursive: also on the subtree).</summary>
	public UIAttribute EnableAttribute(int _TypeID, bool _Recursive = false)
	{
		UIAttribute attribute = GetAttribute(_TypeID);
		if (attribute != null && attribute.Root == this) return attribute;
		attribute = UIAttribute.Instantiate(_TypeID, this);
		if (attribute == null) return null;
		attribute.Recursive = _Recursive;
		return EnableAttribute(attribute);
	}

	/// <summary>Enables an attribute made by the caller on this node and its subtree.</summary>
	public UIAttribute EnableAttribute(UIAttribute _Attribute)
	{
		if (_Attribute == null) return null;
		int id = _Attribute.TypeID;
		if (_Attribute.Root == null) _Attribute.Root = this;
		AttachAttribute(id, _Attribute);
		if (_Attribute.Recursive || _Attribute.Inherited) AttachToSubtree(id, _Attribute);
		if (id == UIAttributeColor.ID) UpdateColor(ParentColorFinal());
		return _Attribute;
	}

	private void AttachToSubtree(int _TypeID, UIAttribute _Attribute)
	{
		foreach (UINode child in GetChilds())
		{
			child.AttachAttribute(_TypeID, _Attribute);
			child.AttachToSubtree(_TypeID, _Attribute);
		}
	}

	/// <summary>Disables the attribute of that type on this node and where it reached from here.</summary>
	public void DisableAttribute(int _TypeID)
	{
		UIAttribute attribute = GetAttribute(_TypeID);
		if (attribute == null) return;
		DetachFromSubtree(_TypeID, attribute);
		if (_TypeID == UIAttributeColor.ID) UpdateColor(ParentColorFinal());
	}

	private void DetachFromSubtree(int _TypeID, UIAttribute _Attribute)
	{
		if (m_Attributes != null && _TypeID >= 0 && _TypeID < m_Attributes.Length && m_Attributes[_TypeID] == _Attribute)
		{
			DetachAttribute(_TypeID, _Attribute);
		}
		foreach (UINode child in GetChilds()) child.DetachFromSubtree(_TypeID, _Attribute);
	}

	/// <summary>Called when an attribute reaches this node.</summary>
	public virtual void AttachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		if (_TypeID < 0) return;
		if (m_Attributes == null || m_Attributes.Length <= _TypeID)
		{
			UIAttribute[] grown = new UIAttribute[Math.Max(UIAttributePrebuild.Quantity, _TypeID + 1)];
			if (m_Attributes != null) Array.Copy(m_Attributes, grown, m_Attributes.Length);
			m_Attributes = grown;
		}
		m_Attributes[_TypeID] = _Attribute;
	}

	/// <summary>Called when an attribute leaves this node.</summary>
	public virtual void DetachAttribute(int _TypeID, UIAttribute _Attribute)
	{
		if (m_Attributes != null && _TypeID >= 0 && _TypeID < m_Attributes.Length) m_Attributes[_TypeID] = null;
	}

	/// <summary>Whether this node itself enabled an attribute of that type (not one it inherited).</summary>
	public bool IsEnabledAttribute(int _TypeID)
	{
		UIAttribute attribute = GetAttribute(_TypeID);
		return attribute != null && attribute.Root == this;
	}

	/// <summary>The attribute of that type on this node, or null.</summary>
	public UIAttribute GetAttribute(int _TypeID)
	{
		if (m_Attributes == null || _TypeID < 0 || _TypeID >= m_Attributes.Length) return null;
		return m_Attributes[_TypeID];
	}

	/// <summary>Every attribute slot of this node, indexed by type id (null where none).</summary>
	public UIAttribute[] GetAttributes()
	{
		if (m_Attributes == null || m_Attributes.Length < UIAttributePrebuild.Quantity)
		{
			UIAttribute[] grown = new UIAttribute[Math.Max(UIAttributePrebuild.Quantity, m_Attributes == null ? 0 : m_Attributes.Length)];
			if (m_Attributes != null) Array.Copy(m_Attributes, grown, m_Attributes.Length);
			m_Attributes = grown;
		}
		return m_Attributes;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Events
	// -------------------------------------------------------------------------

	/// <summary>The node and its subtree take no events.</summary>
	public bool IgnoreEvents
	{
		get { return m_IgnoreEvents; }
		set { m_IgnoreEvents = value; }
	}

	/// <summary>The kinds of events the node wants; subclasses add theirs.</summary>
	public virtual UIEventType SupportEvents { get { return UIEventType.Used; } }

	/// <summary>
	/// Called with an event that this node or its subtree supports. The base passes it on to the
	/// children, last-drawn (front-most) first, until one uses it: an override decides whether the
	/// node looks at the event before its children (base call last) or after them (base call first).
	/// </summary>
	public virtual void OnProcessEvent(UIEvent _Event)
	{
		if (_Event == null || m_Destroying) return;
		List<UINode> children = GetChilds();
		for (int i = children.Count - 1; i >= 0; i--)
		{
			if (_Event.Type == UIEventType.Used) break;
			UINode child = children[i];
			if (UIRender.CanReceive(child, _Event.ClearType)) child.OnProcessEvent(_Event);
		}
	}

	/// <summary>The events this node and its subtree support.</summary>
	public UIEventType SubtreeSupportEvents
	{
		get
		{
			UIEventType events = SupportEvents;
			foreach (UINode child in GetChilds())
			{
				if (child.gameObject.activeSelf && !child.m_IgnoreEvents) events |= child.SubtreeSupportEvents;
			}
			return events;
		}
	}

	/// <summary>The object is null, destroyed or a node being removed.</summary>
	public bool IsNULL(UnityEngine.Object _Object) { return ExtensionUINode.IsNULL(_Object); }

	/// <summary>The object is live.</summary>
	public bool IsNotNULL(UnityEngine.Object _Object) { return ExtensionUINode.IsNotNULL(_Object); }

	/// <summary>Marks the event used: nodes behind get no more of it.</summary>
	protected void UseEvent(UIEvent _Event)
	{
		if (_Event != null) _Event.Use();
	}

	/// <summary>SupportEvents changed (kept for callers; events are asked every time).</summary>
	public void InvalidateSupportEvents() { }

	/// <summary>This node gets the following touch events first and has the keyboard focus.</summary>
	protected void SetHotControlAndFocusControl()
	{
		UIRender.HotControl = UniqueID;
		UIRender.FocusControl = UniqueID;
	}

	/// <summary>Clears the hot and focus controls.</summary>
	protected void ResetHotControlAndFocusControl()
	{
		UIRender.HotControl = 0;
		UIRender.FocusControl = 0;
	}

	/// <summary>Makes this node the one that controls the focus.</summary>
	public void BecomeFocusController() { BecomeFocusController(UniqueID); }

	/// <summary>Makes the node with that id the one that controls the focus.</summary>
	public void BecomeFocusController(int _ID) { UIRender.FocusController = _ID; }

	#endregion
	// -------------------------------------------------------------------------
	#region Host
	// -------------------------------------------------------------------------

	/// <summary>HOST: the node path from the root ("root/child/grandchild").</summary>
	public string NodePath
	{
		get
		{
			UINode parent = Parent;
			return parent == null ? name : parent.NodePath + "/" + name;
		}
	}

	/// <summary>The text the node shows (empty for plain nodes); used by the tree print.</summary>
	public virtual string DisplayText { get { return string.Empty; } }

	#endregion
}
