using UnityEngine;

/// <summary>
/// A request for a web image (avatar, icon, banner) shown through a style.
/// </summary>
public class ImageRequest
{
	private string m_Url;
	private WebImageScale m_WebImageScale;
	private string m_DataHash;
	private int m_MaxWidth;
	private bool m_IgnoreProxy;

	public ImageRequest(string _Url, WebImageScale _WebImageScale, string _DataHash = null, int maxWidth = int.MaxValue, bool ignoreProxy = false)
	{
		m_Url = _Url;
		m_WebImageScale = _WebImageScale;
		m_DataHash = _DataHash;
		m_MaxWidth = maxWidth;
		m_IgnoreProxy = ignoreProxy;
	}

	/// <summary>The image address.</summary>
	public string Url { get { return m_Url; } }

	/// <summary>The scale asked of the server.</summary>
	public WebImageScale WebImageScale { get { return m_WebImageScale; } }

	/// <summary>The hash of the image data (avatars), or null.</summary>
	public string DataHash { get { return m_DataHash; } }

	/// <summary>The largest width wanted.</summary>
	public int MaxWidth { get { return m_MaxWidth; } }

	/// <summary>Load without the image proxy.</summary>
	public bool IgnoreProxy { get { return m_IgnoreProxy; } }

	/// <summary>The key of the image in the caches.</summary>
	public string ImageKey { get { return (m_Url ?? string.Empty) + "|" + m_WebImageScale + "|" + (m_DataHash ?? string.Empty); } }
}
