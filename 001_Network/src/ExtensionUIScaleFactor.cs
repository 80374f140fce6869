/// <summary>
/// Helpers on UIScaleFactor: the scale as a number.
/// </summary>
public static class ExtensionUIScaleFactor
{
	#region Public

	/// <summary>Screen pixels per point: 0.5 for isHX, 1 for is1X, 2 for is2X.</summary>
	public static float ToValue(this UIScaleFactor _Factor)
	{
		switch (_Factor)
		{
			case UIScaleFactor.isHX: return 0.5f;
			case UIScaleFactor.is2X: return 2f;
			default: return 1f;
		}
	}

	#endregion
}
