using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Runs the UI each frame: reads the input (mouse position and button, keys) and sends it as UI
/// events to the node trees, front-most first; keeps the skin (GetStyle), the root groups and their
/// priorities, the hot and focus controls and the shared materials. There is no drawing: the
/// host's view of the screen is the printed tree (HostPrintTree).
/// </summary>
[AddComponentMenu("UI/Render")]
public class UIRender : MonoBehaviour
{
	// -------------------------------------------------------------------------
	#region Types
	// -------------------------------------------------------------------------

	private class Group
	{
		public UINode Node;
		public UIPriority Priority;
		public int Order;
	}

	/// <summary>The keys sent to the UI as Input events when they go down.</summary>
	private static readonly KeyCode[] s_Keys = new KeyCode[] {
		KeyCode.Escape, KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Backspace, KeyCode.Tab, KeyCode.Delete,
		KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Space
	};

	#endregion
	// -------------------------------------------------------------------------
	#region Fields
	// -------------------------------------------------------------------------

	private static UIRender s_Instance;
	private static UISkin s_Skin;
	private static readonly List<Group> s_Groups = new List<Group>();
	private static int s_GroupOrder = 0;
	private static readonly Dictionary<string, UIMaterial> s_Materials = new Dictionary<string, UIMaterial>();
	private static RectOffset s_SafeArea = new RectOffset(0, 0, 0, 0);

	/// <summary>The node (UniqueID) that takes the touch events first; 0 for none.</summary>
	public static int HotControl = 0;

	/// <summary>The node (UniqueID) with the keyboard focus; 0 for none.</summary>
	public static int FocusControl = 0;

	/// <summary>The node (UniqueID) that controls the focus; 0 for none.</summary>
	public static int FocusController = 0;

	/// <summary>Called when the screen size changed.</summary>
	public static event Action OnUpdateScreen;

	private readonly Queue<UIEvent> m_Injected = new Queue<UIEvent>();
	private Vector2 m_LastMouse;
	private bool m_MouseKnown = false;
	private bool m_TouchHeld = false;
	private int m_ScreenWidth;
	private int m_ScreenHeight;

	#endregion
	// -------------------------------------------------------------------------
	#region Instance
	// -------------------------------------------------------------------------

	/// <summary>The UI runner, made on first use (kept across scenes).</summary>
	public static UIRender instance
	{
		get
		{
			if (s_Instance == null)
			{
				GameObject go = new GameObject("UIRender");
				DontDestroyOnLoad(go);
				s_Instance = go.AddComponent<UIRender>();
			}
			return s_Instance;
		}
	}

	/// <summary>Makes sure the UI runner exists, so the UI gets input each frame.</summary>
	public static void EnsureInstance()
	{
		if (s_Instance == null) { UIRender r = instance; }
	}

	private void Awake()
	{
		if (s_Instance == null) s_Instance = this;
		m_ScreenWidth = Screen.width;
		m_ScreenHeight = Screen.height;
	}

	private void OnDestroy()
	{
		if (s_Instance == this) s_Instance = null;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Skin and styles
	// -------------------------------------------------------------------------

	/// <summary>The skin styles come from (a blank one is made on first use).</summary>
	public static UISkin Skin
	{
		get
		{
			if (s_Skin == null) s_Skin = ScriptableObject.CreateInstance<UISkin>();
			return s_Skin;
		}
		set { s_Skin = value; }
	}

	/// <summary>The style of that name; every name gives a style (blank art when the skin lacks it).</summary>
	public static UIStyle GetStyle(string _Name)
	{
		return Skin.GetStyle(_Name);
	}

	/// <summary>The UI animation clip of that name (read once from Resources/Animations; an empty clip that ends at once when there is none).</summary>
	public static UIAnimationClip GetAnimation(string _Name)
	{
		return UIAnimationClip.Get(_Name);
	}

	/// <summary>Makes sure the skin gives a style for each name the UI asks it.</summary>
	public static void ValidateSkin(UISkin _Skin)
	{
		if (_Skin == null) return;
		foreach (UIStyle style in _Skin.Styles)
		{
			if (style == null) continue;
			if (style.StateNormal == null) style.StateNormal = new UIStyleState();
			if (style.StateHover == null) style.StateHover = new UIStyleState();
			if (style.StateActive == null) style.StateActive = new UIStyleState();
			if (style.StateFocused == null) style.StateFocused = new UIStyleState();
			if (style.Padding == null) style.Padding = new RectOffset();
			if (style.Border == null) style.Border = new RectOffset();
			if (style.Overflow == null) style.Overflow = new RectOffset();
		}
	}

	/// <summary>The margins of the screen the UI keeps clear (notches); none by default.</summary>
	public static RectOffset SafeArea
	{
		get { return s_SafeArea; }
		set { s_SafeArea = value ?? new RectOffset(0, 0, 0, 0); }
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Materials
	// -------------------------------------------------------------------------

	/// <summary>The shared material equal to the description (the description itself the first time).</summary>
	public static UIMaterial AllocMaterial(UIMaterial _Material)
	{
		if (_Material == null) return null;
		UIMaterial shared;
		if (!s_Materials.TryGetValue(_Material.Key, out shared))
		{
			shared = _Material;
			s_Materials[_Material.Key] = shared;
		}
		shared.References++;
		return shared;
	}

	/// <summary>Gives back a material from AllocMaterial; the last user frees it.</summary>
	public static void DeallocMaterial(UIMaterial _Material)
	{
		if (_Material == null) return;
		_Material.References--;
		if (_Material.References <= 0)
		{
			s_Materials.Remove(_Material.Key);
			_Material.Release();
		}
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Groups
	// -------------------------------------------------------------------------

	/// <summary>
	/// Makes the node a root group of that priority covering the rect: groups of higher priority
	/// are in front (they get events first); of equal priority the later one is in front. The node
	/// is created over the rect (UIBlurredLoader starts its fade in its Create).
	/// </summary>
	public static void RegisterGroup(UINode _Node, Rect _Rect, UIPriority _Priority)
	{
		if (_Node == null) return;
		EnsureInstance();
		UnregisterGroup(_Node);
		s_Groups.Add(new Group { Node = _Node, Priority = _Priority, Order = ++s_GroupOrder });
		_Node.RectInLCS = _Rect;
	}

	/// <summary>Takes the node out of the root groups.</summary>
	public static void UnregisterGroup(UINode _Node)
	{
		s_Groups.RemoveAll(g => g.Node == null || ReferenceEquals(g.Node, _Node));
	}

	/// <summary>The priority of a registered root group (Normal for other roots).</summary>
	public static UIPriority GetPriority(UINode _Node)
	{
		foreach (Group g in s_Groups) if (ReferenceEquals(g.Node, _Node)) return g.Priority;
		return UIPriority.Normal;
	}

	/// <summary>The root nodes, front-most first: registered groups by priority, then the other roots.</summary>
	public static List<UINode> GetRoots()
	{
		s_Groups.RemoveAll(g => g.Node == null);
		List<Group> groups = new List<Group>();
		HashSet<UINode> registered = new HashSet<UINode>();
		foreach (Group g in s_Groups)
		{
			groups.Add(g);
			registered.Add(g.Node);
		}
		// Roots that were not registered count as Normal priority, in the order they were made.
		foreach (UINode node in FindObjectsOfType<UINode>())
		{
			if (node.transform.parent != null || registered.Contains(node) || node.Destroying) continue;
			groups.Add(new Group { Node = node, Priority = UIPriority.Normal, Order = node.UniqueID - 1000000000 });
		}
		groups.Sort((a, b) =>
		{
			int c = ((long)b.Priority).CompareTo((long)a.Priority);
			return c != 0 ? c : b.Order.CompareTo(a.Order);
		});
		List<UINode> roots = new List<UINode>();
		foreach (Group g in groups) if (!g.Node.Destroying) roots.Add(g.Node);
		return roots;
	}

	/// <summary>The active nodes front-most first: the deepest, last-drawn node of the front group first.</summary>
	public static List<UINode> GetNodesFrontToBack()
	{
		List<UINode> list = new List<UINode>();
		foreach (UINode root in GetRoots()) CollectFrontToBack(root, list);
		return list;
	}

	private static void CollectFrontToBack(UINode _Node, List<UINode> _List)
	{
		if (_Node == null || _Node.Destroying || !_Node.gameObject.activeInHierarchy) return;
		List<UINode> children = _Node.GetChilds();
		for (int i = children.Count - 1; i >= 0; i--) CollectFrontToBack(children[i], _List);
		_List.Add(_Node);
	}

	/// <summary>The live node of that UniqueID, or null.</summary>
	public static UINode FindNodeByID(int _UniqueID)
	{
		if (_UniqueID == 0) return null;
		foreach (UINode node in FindObjectsOfType<UINode>())
		{
			if (node.UniqueID == _UniqueID && !node.Destroying) return node;
		}
		return null;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Frame
	// -------------------------------------------------------------------------

	private void Update()
	{
		if (Screen.width != m_ScreenWidth || Screen.height != m_ScreenHeight)
		{
			m_ScreenWidth = Screen.width;
			m_ScreenHeight = Screen.height;
			foreach (Group g in s_Groups.ToArray())
			{
				if (g.Node != null && g.Node.RectInLCS.width > 0f) g.Node.RectInLCS = UICamera.viewPort;
			}
			if (OnUpdateScreen != null) OnUpdateScreen();
		}

		while (m_Injected.Count > 0) Dispatch(m_Injected.Dequeue());
		ReadInput();
	}

	/// <summary>Turns this frame's mouse and keys into UI events.</summary>
	private void ReadInput()
	{
		Vector2 mouse = UICamera.ScreenToUI(Input.mousePosition);
		if (!m_MouseKnown) { m_LastMouse = mouse; m_MouseKnown = true; }

		if (Input.GetMouseButtonDown(0))
		{
			m_LastMouse = mouse;
			m_TouchHeld = true;
			Dispatch(MakeTouch(UIEventType.TouchDown, mouse, Vector2.zero));
		}
		else if (mouse != m_LastMouse)
		{
			Vector2 delta = mouse - m_LastMouse;
			m_LastMouse = mouse;
			Dispatch(MakeTouch(UIEventType.TouchMove, mouse, delta));
		}
		if (Input.GetMouseButtonUp(0) || (m_TouchHeld && !Input.GetMouseButton(0)))
		{
			m_TouchHeld = false;
			Dispatch(MakeTouch(UIEventType.TouchUp, mouse, Vector2.zero));
		}

		foreach (KeyCode key in s_Keys)
		{
			if (Input.GetKeyDown(key)) Dispatch(UIEvent.Key(key));
		}
	}

	private static UIEvent MakeTouch(UIEventType _Type, Vector2 _Position, Vector2 _Delta)
	{
		UIEvent e = new UIEvent(_Type, _Position);
		e.Delta = _Delta;
		e.SourceType = UIEventSource.Mouse;
		return e;
	}

	/// <summary>Queues an event made elsewhere (native keyboard touches); it is sent next frame.</summary>
	public void InjectEvent(UIEvent _Event)
	{
		if (_Event != null) m_Injected.Enqueue(_Event);
	}

	/// <summary>
	/// Sends the event down the trees: the hot control first (touch moves and ups), then each root
	/// group front-most first, each node passing it to its children (UINode.OnProcessEvent), until a
	/// node uses it. Typed text goes to the focused text field.
	/// </summary>
	public static void Dispatch(UIEvent _Event)
	{
		if (_Event == null || _Event.Type == UIEventType.Used) return;
		UIEventType type = _Event.ClearType;

		if (type == UIEventType.Input && !string.IsNullOrEmpty(_Event.Text))
		{
			UITextField field = UITextField.Focused;
			if (field.IsNotNULL()) field.OnProcessEvent(_Event);
			return;
		}

		s_SkipID = 0;
		if (HotControl != 0 && (type == UIEventType.TouchMove || type == UIEventType.TouchUp))
		{
			UINode hot = FindNodeByID(HotControl);
			if (hot == null || !hot.gameObject.activeInHierarchy) HotControl = 0;
			else
			{
				s_SkipID = hot.UniqueID;
				if ((hot.SupportEvents & type) != 0) hot.OnProcessEvent(_Event);
				if (_Event.Type == UIEventType.Used) { s_SkipID = 0; return; }
			}
		}

		foreach (UINode root in GetRoots())
		{
			if (_Event.Type == UIEventType.Used) break;
			if (CanReceive(root, type)) root.OnProcessEvent(_Event);
		}
		s_SkipID = 0;
		if (type == UIEventType.TouchUp) HotControl = 0;
	}

	private static int s_SkipID = 0;

	/// <summary>Whether the node (with its subtree) should get an event of that type now.</summary>
	public static bool CanReceive(UINode _Node, UIEventType _Type)
	{
		if (_Node.IsNULL() || _Node.IgnoreEvents || !_Node.gameObject.activeInHierarchy) return false;
		if (s_SkipID != 0 && _Node.UniqueID == s_SkipID) return false;
		return (_Node.SubtreeSupportEvents & _Type) != 0;
	}

	#endregion
	// -------------------------------------------------------------------------
	#region Host
	// -------------------------------------------------------------------------

	/// <summary>
	/// HOST: the active node of that path: names from a root ("MenuMain/button_play"), or, when no
	/// root starts it, the front-most node whose path ends with it. A path in quotes ("Deutsch") is
	/// the text shown: the front-most node showing it.
	/// </summary>
	public static UINode HostFindNode(string _Path)
	{
		if (string.IsNullOrEmpty(_Path)) return null;
		string path = _Path.Trim().Trim('/');
		List<UINode> nodes = GetNodesFrontToBack();
		if (path.Length > 1 && path.StartsWith("\"") && path.EndsWith("\""))
			return nodes.Find(_Node => _Node.DisplayText == path.Substring(1, path.Length - 2));
		foreach (UINode node in nodes) if (node.NodePath == path) return node;
		foreach (UINode node in nodes) if (node.NodePath.EndsWith("/" + path)) return node;
		return null;
	}

	/// <summary>
	/// HOST: taps the node of that path: a touch down then a touch up at the centre of its world
	/// rect, through the same dispatch as the mouse. False when there is no such active node.
	/// </summary>
	public static bool HostTap(string _Path)
	{
		UINode node = HostFindNode(_Path);
		if (node == null) return false;
		HostTapAt(node.RectInWCS.center);
		return true;
	}

	/// <summary>HOST: a touch down then a touch up at that UI point.</summary>
	public static void HostTapAt(Vector2 _Point)
	{
		EnsureInstance();
		UIEvent down = MakeTouch(UIEventType.TouchDown, _Point, Vector2.zero);
		down.SourceType = UIEventSource.Touch;
		Dispatch(down);
		UIEvent up = MakeTouch(UIEventType.TouchUp, _Point, Vector2.zero);
		up.SourceType = UIEventSource.Touch;
		Dispatch(up);
	}

	/// <summary>HOST: presses a key in the UI (an Input event, e.g. Escape).</summary>
	public static void HostKey(KeyCode _Key)
	{
		EnsureInstance();
		Dispatch(UIEvent.Key(_Key));
	}

	/// <summary>HOST: types text into the focused text field. False when no field has the focus.</summary>
	public static bool HostType(string _Text)
	{
		UITextField field = UITextField.Focused;
		if (field.IsNULL()) return false;
		Dispatch(UIEvent.Typed(_Text));
		return true;
	}

	/// <summary>HOST: the active UI trees, front-most root first: one line a node, with its path name, type, world rect and text.</summary>
	public static string HostPrintTree()
	{
		StringBuilder sb = new StringBuilder();
		foreach (UINode root in GetRoots())
		{
			if (!root.gameObject.activeInHierarchy) continue;
			sb.Append("[").Append(GetPriority(root)).Append("]\n");
			PrintNode(root, 0, sb);
		}
		return sb.ToString();
	}

	private static void PrintNode(UINode _Node, int _Depth, StringBuilder _Sb)
	{
		if (_Node.Destroying || !_Node.gameObject.activeInHierarchy) return;
		Rect r = _Node.RectInWCS;
		_Sb.Append(' ', _Depth * 2).Append(_Node.name);
		if (_Node.GetType() != typeof(UINode)) _Sb.Append(" <").Append(_Node.GetType().Name).Append('>');
		_Sb.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, " ({0:0.#},{1:0.#} {2:0.#}x{3:0.#})", r.x, r.y, r.width, r.height);
		string text = _Node.DisplayText;
		if (!string.IsNullOrEmpty(text)) _Sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
		_Sb.Append('\n');
		foreach (UINode child in _Node.GetChilds()) PrintNode(child, _Depth + 1, _Sb);
	}

	#endregion
}
