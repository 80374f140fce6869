/// <summary>
/// How a generated move clip eases: evenly, or slow at the start (LEFT) or at the end (RIGHT).
/// </summary>
public enum ClipSmooth
{
	LINEAR,
	LEFT,
	RIGHT
}
