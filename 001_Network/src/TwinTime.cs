/// <summary>
/// The time scale of the tutorial animations (UIFinger): every duration is a multiple of
/// TimeFactor seconds, so one constant slows or speeds up all of them.
/// </summary>
public static class TwinTime
{
	/// <summary>Seconds of one animation time unit.</summary>
	public const float TimeFactor = 1.0f;
}
