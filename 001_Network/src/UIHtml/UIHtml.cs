

namespace UIHtml
{
	/// <summary>
	/// How the characters   aligned horizontally.
	/// </summary>
	public enum ALIGN {
		/// <summary>
		/// Implicit values 0, 1, 2; reordering changes any stored numbers.
		/// </summary>
		LEFT,
		CENTER,
		RIGHT,
	}

	/// <summary>
	/// Align the character vertically.
	/// </summary>
	public enum VALIGN  {
		TOP,
		CENTER,
		BOTTOM,
	}

}
