/*
 * Draws the poker table as a 3D mesh loaded from resources, fitted to the node's rect and textured
 * from an atlas sprite named by the style. Create instantiates and scales the mesh, wraps its
 * materials in UI material descriptors and registers OnSpriteUpdate with the atlas manager. That
 * callback stores the sprite and pushes its UV region and atlas texture into the materials. The
 * Sprite, SpriteEnabled and SpriteOnScreen properties keep the sprite's link, enabled and
 * on-screen counters in step with this node, and DoDestroy releases them before unregistering the
 * callback.
 */
using UnityEngine;

public class UIPokerTable			: UINode
{
	const string MESH_FILE_NAME = "Meshes/Pokerist_Table";

	[SerializeField] private UIStyle			m_Style;

	[SerializeField] private Renderer			m_MeshRenderer;
	private UIMaterial[]							m_MaterialDescrs;

	[SerializeField] private UIAtlasRect		m_Sprite;
	private bool								m_SpriteEnabled;
	private bool								m_SpriteOnScreen;

	public static UIPokerTable					Create(UINode _Group, string _ID, Rect _Rect, UIStyle _Style)
	{
		UIPokerTable ret = UITools.CreateObject<UIPokerTable>(_Group, _ID);

		ret.Create(_Rect, _Style);

		return ret;
	}

	bool SpriteEnabled
	{
		get
		{
			return m_SpriteEnabled;
		}
		set
		{
			// Counters change only on a real transition, so repeated enable or disable calls never
			// count twice.
			if(m_SpriteEnabled == value)
				return;

			if (Sprite != null)
			{
				if (value)
					Sprite.EnabledCounter ++;
				else
					Sprite.EnabledCounter --;
			}

			m_SpriteEnabled = value;
		}
	}

	private bool SpriteOnScreen
	{
		get
		{
			return m_SpriteOnScreen;
		}
		set
		{
			if(m_SpriteOnScreen == value)
				return;

			if (Sprite != null)
			{
				if (value)
					Sprite.OnScreenCounter ++;
				else
					Sprite.OnScreenCounter --;
			}

			m_SpriteOnScreen = value;
		}
	}

	UIAtlasRect Sprite
	{
		get
		{
			return m_Sprite;
		}

		set
		{
			if(m_Sprite == value)
				return;

			// Swapping sprites moves this node's link, enabled and on-screen counts, and the
			// update subscription, from the old sprite to the new one; setting null only releases
			// them.
			if(m_Sprite != null)
			{
				m_Sprite.OnValidChanged -= OnSpriteUpdate;
				m_Sprite.LinkCounter --;

				if (SpriteEnabled)
					m_Sprite.EnabledCounter --;

				if (SpriteOnScreen)
					m_Sprite.OnScreenCounter --;
			}

			m_Sprite = value;

			if(value != null)
			{
				value.OnValidChanged += OnSpriteUpdate;
				value.LinkCounter ++;

				if (SpriteEnabled)
					value.EnabledCounter ++;

				if (SpriteOnScreen)
					value.OnScreenCounter ++;
			}
		}
	}

	protected override void DoAwake()
	{
		base.DoAwake();
		HasMeshes = true;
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

	protected override void DoDestroy()
	{
		base.DoDestroy();

		Sprite = null;
		AtlasManager.instance.Unregister(OnSpriteUpdate);
	}

	private void Create(Rect _Rect, UIStyle _Style)
	{
		base.Create(_Rect);
		m_Style = _Style;

		Object mesh = Resources.Load(MESH_FILE_NAME, typeof(GameObject));
		
		if (mesh == null)
		{
			Print.LogError("Cant load table model: " +  MESH_FILE_NAME);
			return;
		}
		
		GameObject game_object = (GameObject)Object.Instantiate(mesh);
		game_object.gameObject.layer = gameObject.layer;
		game_object.transform.parent = transform;
		game_object.transform.localPosition = Vector3.zero;
		game_object.transform.localRotation = Quaternion.identity;
		
		Mesh loaded_mesh = game_object.GetComponent<MeshFilter>().mesh;
		// Maps the mesh bounds onto the rect, with Y negated to flip it; a rect 200 wide over a
		// mesh 4 wide gives an X scale of 50. The position then puts the scaled bounds centre on
		// the rect centre.
		Vector3 mesh_scale = new Vector3(RectInLCS.width/loaded_mesh.bounds.size.x, -RectInLCS.height/loaded_mesh.bounds.size.y, 1);
		game_object.transform.localPosition = game_object.transform.localPosition.SetXY(RectInLCS.center.ToVector3(0) - Vector3.Scale(loaded_mesh.bounds.center, mesh_scale));
		game_object.transform.localScale = game_object.transform.localScale.SetXY(mesh_scale);

		m_MeshRenderer = game_object.GetComponent<Renderer>();

		//Материалы
		m_MaterialDescrs = new UIMaterial[m_MeshRenderer.materials.Length];
		for(int i = 0; i < m_MeshRenderer.materials.Length; ++i)
		{
			Material material = m_MeshRenderer.materials[i];
			// Each shader becomes UI/Blend unless the material was UI/Opaque and blending is not
			// forced.
			bool isOpaque = material.shader.name == "UI/Opaque";
			m_MaterialDescrs[i] = UIRender.AllocMaterial(new UISpecialMaterial((_Material)=>material, (_Material, _forceBlendMode)=>Shader.Find("UI/" + (_forceBlendMode || !isOpaque ? "Blend" : "Opaque")), GetAttributes(), true));
			m_MeshRenderer.materials[i] = m_MaterialDescrs[i].Material;
		}

		//Картинки
		if (m_Style != null && m_Style != UIStyle.none)
		{
			UIStyleState style = m_Style.GetStyleState(UIStyleStateType.Normal);

			string imageName = style.ImageName;
			ImageRequest spriteRequest = style.SpriteRequest;
			UIScaleMode scaleMode = style.ScaleMode;
			// Registration is skipped when the normal state names neither an image nor a sprite
			// request, which leaves the mesh untextured.
			if(!string.IsNullOrEmpty(imageName) || spriteRequest != null)
				AtlasManager.instance.Register(imageName, scaleMode, spriteRequest, OnSpriteUpdate, false, GetSuffix());
		}

		// Applies the material descriptors once, so they are set before the first frame.
		LateUpdate();

		// Both flags are raised after registration, so a sprite delivered later still receives
		// them through the Sprite setter.
		SpriteEnabled = true;
		SpriteOnScreen = true;
	}


	private void OnSpriteUpdate(UIAtlasRect _Sprite)
	{
		Sprite = _Sprite;

		// Invalid sprites, and calls before the style and renderer exist, change nothing;
		// otherwise every shared material gets the UV rect and the atlas texture.
		if (Sprite != null && Sprite.Valid && m_Style != null && m_MeshRenderer != null)
		{
			Rect region = _Sprite.GetUV(m_Style.Overflow);

			foreach(Material mat in m_MeshRenderer.sharedMaterials)
			{
				if(mat != null)
				{
					mat.SetVector("_MainTex_Mat", region.ToVector4());
					mat.SetTexture("_MainTex", _Sprite.Atlas.Texture);
				}
			}
		}
	}

	private void LateUpdate()
	{
		// Reapplies each descriptor every frame; the array stays null if the mesh failed to load.
		if(m_MaterialDescrs != null)
		{
			foreach(UIMaterial detail in m_MaterialDescrs)
			{
				detail.Apply();
			}
		}
	}

	private UISuffix GetSuffix()
	{
		// Without a force-suffix attribute the atlas lookup uses no suffix.
		UIAttributeForceSuffix attrib = GetAttribute(UIAttributeForceSuffix.ID) as UIAttributeForceSuffix;
		return attrib == null ? UISuffix.None : attrib.Suffix;
	}
}
