/// <summary>
/// Helpers called as extensions of floats.
/// </summary>
public static class ExtensionFloat
{
	/// <summary>
	/// The value lies strictly between _Min and _Max: a camera phase of 0 or 1 (at rest) is not
	/// in (0, 1), a phase of 0.5 (moving) is.
	/// </summary>
	public static bool InRange(this float _Value, float _Min, float _Max)
	{
		return _Value > _Min && _Value < _Max;
	}
}
