using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// An atlas built while the game runs: loaded images are packed into pages (textures of up to
/// AtlasSize pixels a side) and their sprites point at the packed rects. A subclass says how the
/// pages are made (their size, whether a full page grows or a new page is opened, the rectangle
/// packer), which sprites may be dropped, and what to do when an image has been packed or when
/// every page has been dropped (OnImageClear, after which the subclass loads its sprites anew).
/// Nothing is drawn in this build: a page's texture has the page's size and stays blank.
/// </summary>
public abstract class UIRuntimeAtlas : MonoBehaviour
{
	#region Types

	/// <summary>One texture of the atlas and the packer that places rects in it.</summary>
	public class Page
	{
		private Texture2D m_Texture;
		private RectanglePacker m_Packer;
		private readonly List<UIAtlasRect> m_Sprites = new List<UIAtlasRect>();

		public Page(RectanglePacker _Packer)
		{
			m_Packer = _Packer;
			m_Texture = new Texture2D(_Packer.PackingAreaWidth, _Packer.PackingAreaHeight, TextureFormat.RGBA32, false);
		}

		/// <summary>The page's texture.</summary>
		public Texture2D Texture { get { return m_Texture; } }
		/// <summary>The packer of the page.</summary>
		public RectanglePacker Packer { get { return m_Packer; } }
		/// <summary>The width in pixels.</summary>
		public int Width { get { return m_Packer.PackingAreaWidth; } }
		/// <summary>The height in pixels.</summary>
		public int Height { get { return m_Packer.PackingAreaHeight; } }
		/// <summary>The sprites packed into the page.</summary>
		public List<UIAtlasRect> Sprites { get { return m_Sprites; } }

		/// <summary>Places a rect of that size; false when it does not fit.</summary>
		public bool TryPack(int _Width, int _Height, out Point _Placement)
		{
			return m_Packer.TryPack(_Width, _Height, out _Placement);
		}

		/// <summary>Gives the page a bigger packer (keeping what is placed) and a texture of its size.</summary>
		public void Grow(RectanglePacker _Packer)
		{
			if (_Packer == null)
				return;
			m_Packer = _Packer;
			Texture2D old = m_Texture;
			m_Texture = new Texture2D(_Packer.PackingAreaWidth, _Packer.PackingAreaHeight, TextureFormat.RGBA32, false);
			if (old != null)
				Object.Destroy(old);
		}

		/// <summary>Frees the texture; the sprites of the page become invalid.</summary>
		public void Release()
		{
			foreach (UIAtlasRect sprite in m_Sprites)
			{
				if (sprite.Atlas == this)
					sprite.Valid = false;
			}
			m_Sprites.Clear();
			if (m_Texture != null)
				Object.Destroy(m_Texture);
			m_Texture = null;
		}
	}

	#endregion

	#region Fields

	/// <summary>Pixels left free around each packed image.</summary>
	protected const int PADDING = 1;
	/// <summary>The side of a new page that grows.</summary>
	protected const int INITIAL_PAGE_SIZE = 256;
	/// <summary>Pages kept before a (throttled) defragmentation is asked for.</summary>
	protected const int MAX_PAGES = 8;
	/// <summary>Seconds between two defragmentations asked for because of too many pages.</summary>
	protected const float OVERFLOW_CHECK_PERIOD = 10f;

	private static readonly List<UIRuntimeAtlas> s_Atlases = new List<UIRuntimeAtlas>();

	/// <summary>The sprites by key.</summary>
	protected Dictionary<string, UIAtlasRect> m_Sprites = new Dictionary<string, UIAtlasRect>();

	private readonly List<Page> m_Pages = new List<Page>();
	private int m_ClearFrame = -1;
	private float m_LastOverflowCheck = float.MinValue;

	#endregion

	#region Construction

	protected UIRuntimeAtlas()
	{
		lock (s_Atlases)
			s_Atlases.Add(this);
	}

	#endregion

	#region Settings for subclasses

	/// <summary>The largest side of a page.</summary>
	protected abstract int AtlasSize { get; }
	/// <summary>A full page doubles (up to AtlasSize) before a new one is opened.</summary>
	protected abstract bool GrowUpBehaviour { get; }
	/// <summary>A new page is opened when the others are full (otherwise packing fails).</summary>
	protected abstract bool NewAtlasBehaviour { get; }

	/// <summary>The sprites that may be dropped, the least needed first.</summary>
	protected abstract IEnumerable<UIAtlasRect> FreeableSprites();
	/// <summary>A packer for a page of that size.</summary>
	protected abstract RectanglePacker CrtRectanglePacker(int _Width, int _Height);
	/// <summary>Called after an image was packed (_Failed: it did not fit).</summary>
	protected abstract void OnImageLoaded(TexturePackOrder _Item, bool _Failed);
	/// <summary>Called after every page was dropped; the subclass loads its sprites anew.</summary>
	protected abstract void OnImageClear();
	/// <summary>Drops the pages and rebuilds them (_Force: at once, otherwise throttled by the subclass).</summary>
	protected abstract void Defragmentation(bool _Force = true);

	#endregion

	#region Public

	/// <summary>The pages.</summary>
	public IList<Page> Pages { get { return m_Pages.AsReadOnly(); } }

	/// <summary>The number of sprites known.</summary>
	public int SpriteCount { get { return m_Sprites.Count; } }

	/// <summary>Defragments every runtime atlas (e.g. after the VIP skin is switched off).</summary>
	public static void DefragmentateAtlases(bool _Force)
	{
		List<UIRuntimeAtlas> atlases;
		lock (s_Atlases)
		{
			s_Atlases.RemoveAll(a => ReferenceEquals(a, null) || a == null);
			atlases = new List<UIRuntimeAtlas>(s_Atlases);
		}
		foreach (UIRuntimeAtlas atlas in atlases)
			atlas.Defragmentation(_Force);
	}

	#endregion

	#region Loop

	/// <summary>Packs what is waiting and keeps the number of pages in check.</summary>
	protected virtual void LateUpdate()
	{
		UpdateQueue();
		if (m_Pages.Count > MAX_PAGES && Time.realtimeSinceStartup - m_LastOverflowCheck >= OVERFLOW_CHECK_PERIOD)
		{
			m_LastOverflowCheck = Time.realtimeSinceStartup;
			Defragmentation(false);
		}
	}

	/// <summary>Packs the images waiting (the subclass hands them to PackQueue first).</summary>
	protected virtual void UpdateQueue()
	{
	}

	#endregion

	#region Packing

	/// <summary>
	/// Packs each order's texture into a page: an existing page with room, else a grown page (when
	/// GrowUpBehaviour), else a new page (when NewAtlasBehaviour). An image larger than AtlasSize is
	/// shrunk to fit. The sprite gets its page and rect and becomes valid; the source texture is
	/// freed. OnImageLoaded is called for every order.
	/// </summary>
	protected void PackQueue(List<TexturePackOrder> _Orders)
	{
		if (_Orders == null)
			return;
		foreach (TexturePackOrder order in _Orders)
		{
			if (order == null || order.Img == null || order.Texture == null || order.Texture.Ptr == null)
			{
				if (order != null)
					OnImageLoaded(order, true);
				continue;
			}
			int width = order.PackWidth;
			int height = order.PackHeight;
			int limit = Mathf.Max(1, AtlasSize - 2 * PADDING);
			if (width > limit || height > limit)
			{
				float shrink = Mathf.Min((float)limit / width, (float)limit / height);
				width = Mathf.Max(1, Mathf.FloorToInt(width * shrink));
				height = Mathf.Max(1, Mathf.FloorToInt(height * shrink));
				order.Img.Scale *= shrink;
				order.Img.PixelSize = new UISize(order.Img.PixelSize.width * shrink, order.Img.PixelSize.height * shrink);
			}
			Point placement;
			Page page = FindRoom(width + 2 * PADDING, height + 2 * PADDING, out placement);
			if (page == null && Time.frameCount == m_ClearFrame)
			{
				// Everything was just dropped and it still does not fit: a page of its own, so a
				// failure does not clear the atlas again and again.
				page = AddPage(width + 2 * PADDING, height + 2 * PADDING);
				page.TryPack(width + 2 * PADDING, height + 2 * PADDING, out placement);
			}
			if (page == null)
			{
				OnImageLoaded(order, true);
				continue;
			}
			page.Sprites.Add(order.Img);
			order.Img.SetPacked(page, new Rect(placement.X + PADDING, placement.Y + PADDING, width, height));
			order.Texture.Destroy();
			OnImageLoaded(order, false);
		}
	}

	/// <summary>Drops every page; their sprites become invalid.</summary>
	protected void RemoveAllAtlases()
	{
		List<Page> pages = new List<Page>(m_Pages);
		m_Pages.Clear();
		foreach (Page page in pages)
			page.Release();
	}

	/// <summary>
	/// Drops every page, forgets the sprites nobody links to any more, and lets the subclass load
	/// the others anew (OnImageClear).
	/// </summary>
	protected void ClearImagesFromMemory()
	{
		RemoveAllAtlases();
		List<UIAtlasRect> freeable = new List<UIAtlasRect>(FreeableSprites());
		foreach (UIAtlasRect sprite in freeable)
		{
			if (sprite.GetPriority() == UIAtlasRect.Priority.Delete)
				m_Sprites.Remove(sprite.Name);
		}
		foreach (UIAtlasRect sprite in new List<UIAtlasRect>(m_Sprites.Values))
		{
			if (sprite.Valid)
				sprite.Valid = false;
		}
		m_ClearFrame = Time.frameCount;
		OnImageClear();
	}

	private Page FindRoom(int _Width, int _Height, out Point _Placement)
	{
		foreach (Page page in m_Pages)
		{
			if (page.TryPack(_Width, _Height, out _Placement))
				return page;
		}
		if (GrowUpBehaviour)
		{
			foreach (Page page in m_Pages)
			{
				while (page.Width < AtlasSize || page.Height < AtlasSize)
				{
					int w = Mathf.Min(AtlasSize, page.Width * 2);
					int h = Mathf.Min(AtlasSize, page.Height * 2);
					IUIRepackagingAtlas repackaging = this as IUIRepackagingAtlas;
					RectanglePacker packer = repackaging != null ? repackaging.CrtRectanglePacker(w, h, page.Packer) : null;
					if (packer == null)
						break;
					page.Grow(packer);
					// The page's texture changed: its sprites get their new UVs.
					foreach (UIAtlasRect sprite in new List<UIAtlasRect>(page.Sprites))
						sprite.SetPacked(page, sprite.Rect);
					if (page.TryPack(_Width, _Height, out _Placement))
						return page;
				}
			}
		}
		if (NewAtlasBehaviour || m_Pages.Count == 0)
		{
			Page page = AddPage(_Width, _Height);
			if (page.TryPack(_Width, _Height, out _Placement))
				return page;
		}
		_Placement = new Point(0, 0);
		return null;
	}

	private Page AddPage(int _MinWidth, int _MinHeight)
	{
		int size = GrowUpBehaviour ? INITIAL_PAGE_SIZE : AtlasSize;
		while ((size < _MinWidth || size < _MinHeight) && size < AtlasSize)
			size *= 2;
		size = Mathf.Min(size, AtlasSize);
		int width = Mathf.Max(size, _MinWidth);
		int height = Mathf.Max(size, _MinHeight);
		Page page = new Page(CrtRectanglePacker(width, height));
		m_Pages.Add(page);
		return page;
	}

	#endregion

	#region Unity

	protected virtual void OnDestroy()
	{
		RemoveAllAtlases();
		lock (s_Atlases)
			s_Atlases.Remove(this);
	}

	#endregion
}
