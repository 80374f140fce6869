namespace UIHtml
{
	/// <summary>
	/// How the parse of a page ended.
	/// </summary>
	public enum Error
	{
		/// <summary>The page was built.</summary>
		None,
		/// <summary>The page had no text to build.</summary>
		Empty,
		/// <summary>The page's markup could not be read.</summary>
		BadMarkup,
	}
}
