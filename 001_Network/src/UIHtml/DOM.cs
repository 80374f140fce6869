using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace UIHtml
{
	/// <summary>
	/// A help page's HTML turned into UI nodes (UIHtmlPage): each block of the page (heading,
	/// paragraph, list item, table row; a line break starts a new line) becomes a text node, stacked
	/// in the content list; images become web images loaded from their src (relative to the page's
	/// address). Scripts, styles and comments are skipped, entities decoded. The parse runs a few
	/// blocks a frame (ParseCoroutine); OnSizeChanged tells when the content grew.
	/// </summary>
	public class DOM
	{
		#region Types

		private class Block
		{
			public string Tag;
			public string Text;
			public string ImageUrl;
		}

		#endregion

		#region Constants

		/// <summary>Blocks built per frame.</summary>
		private const int BLOCKS_PER_FRAME = 10;

		private const float IMAGE_HEIGHT = 200f;

		private static readonly Regex SKIPPED = new Regex(@"<(script|style|head)[^>]*>.*?</\1\s*>|<!--.*?-->", RegexOptions.Singleline | RegexOptions.IgnoreCase);
		private static readonly Regex TAG = new Regex(@"<\s*(/?)\s*([a-zA-Z0-9]+)([^>]*)>", RegexOptions.Singleline);
		private static readonly Regex SRC = new Regex("src\\s*=\\s*[\"']?([^\"'\\s>]+)", RegexOptions.IgnoreCase);
		private static readonly HashSet<string> BLOCK_TAGS = new HashSet<string> { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "li", "tr", "br", "ul", "ol", "table", "hr", "body", "title" };

		#endregion

		#region Fields

		private UINode m_Content;
		private string m_Html;
		private string m_Url;
		private Error m_Error = Error.None;

		#endregion

		#region Events

		/// <summary>Raised when parsed blocks were added to the content.</summary>
		public event Action OnSizeChanged;

		#endregion

		#region Properties

		/// <summary>How the parse ended (None until it fails).</summary>
		public Error Error
		{
			get { return m_Error; }
		}

		#endregion

		#region Create

		/// <summary>A page of that HTML, loaded from _Url, to be built into _Content.</summary>
		public static DOM Create(UINode _Content, string _Html, string _Url)
		{
			DOM dom = new DOM();
			dom.m_Content = _Content;
			dom.m_Html = _Html ?? string.Empty;
			dom.m_Url = _Url ?? string.Empty;
			return dom;
		}

		#endregion

		#region Parse

		/// <summary>Builds the page's nodes, a few blocks a frame, while _Page lives.</summary>
		public IEnumerator ParseCoroutine(UINode _Page)
		{
			List<Block> blocks;
			try
			{
				blocks = Split(m_Html);
			}
			catch (Exception e)
			{
				Print.LogException(e);
				m_Error = Error.BadMarkup;
				yield break;
			}

			if (blocks.Count == 0)
			{
				m_Error = Error.Empty;
				yield break;
			}

			float width = m_Content.RectInLCS.width;
			for (int i = 0; i < blocks.Count; i++)
			{
				if (_Page.IsNULL() || m_Content.IsNULL())
					yield break;

				BuildBlock(blocks[i], i, width);
				if ((i + 1) % BLOCKS_PER_FRAME == 0)
				{
					RaiseSizeChanged();
					yield return null;
				}
			}
			RaiseSizeChanged();
		}

		/// <summary>The page's blocks in order.</summary>
		private List<Block> Split(string _Html)
		{
			List<Block> blocks = new List<Block>();
			string html = SKIPPED.Replace(_Html, string.Empty);
			StringBuilder text = new StringBuilder();
			string tag = "p";
			int position = 0;

			foreach (Match match in TAG.Matches(html))
			{
				text.Append(html, position, match.Index - position);
				position = match.Index + match.Length;

				string name = match.Groups[2].Value.ToLowerInvariant();
				bool closing = match.Groups[1].Value == "/";
				if (name == "img" && !closing)
				{
					Flush(blocks, tag, text);
					Match src = SRC.Match(match.Groups[3].Value);
					if (src.Success)
						blocks.Add(new Block { Tag = "img", ImageUrl = ResolveUrl(src.Groups[1].Value) });
				}
				else if (BLOCK_TAGS.Contains(name))
				{
					Flush(blocks, tag, text);
					tag = closing ? "p" : name;
				}
			}
			text.Append(html, position, html.Length - position);
			Flush(blocks, tag, text);
			return blocks;
		}

		private static void Flush(List<Block> _Blocks, string _Tag, StringBuilder _Text)
		{
			string text = Regex.Replace(WebUtility.HtmlDecode(_Text.ToString()), @"\s+", " ").Trim();
			_Text.Length = 0;
			if (text.Length > 0)
				_Blocks.Add(new Block { Tag = _Tag, Text = _Tag == "li" ? "\u2022 " + text : text });
		}

		private string ResolveUrl(string _Src)
		{
			Uri baseUri;
			Uri result;
			if (Uri.TryCreate(m_Url, UriKind.Absolute, out baseUri) && Uri.TryCreate(baseUri, _Src, out result))
				return result.ToString();
			return _Src;
		}

		private void BuildBlock(Block _Block, int _Index, float _Width)
		{
			string id = "html_" + _Index;
			if (_Block.ImageUrl != null)
			{
				UIWebImage.Create(m_Content, id, new Rect(0f, 0f, _Width, IMAGE_HEIGHT), AtlasManager.instance.PrefetchGenericImage(_Block.ImageUrl, (int)_Width));
				return;
			}

			bool heading = _Block.Tag.Length == 2 && _Block.Tag[0] == 'h' && char.IsDigit(_Block.Tag[1]);
			UIStyle style = UIRender.GetStyle(heading ? "html_heading" : "html_text");
			float height = Mathf.Max(style.CalcScreenHeight(_Block.Text, _Width, true), style.LineHeight);
			UIText.Create(m_Content, id, new Rect(0f, 0f, _Width, height), _Block.Text, style, false);
		}

		private void RaiseSizeChanged()
		{
			UILinkedList list = m_Content as UILinkedList;
			if (list.IsNotNULL())
				list.CommitChanges();
			if (OnSizeChanged != null)
				OnSizeChanged();
		}

		#endregion
	}
}
