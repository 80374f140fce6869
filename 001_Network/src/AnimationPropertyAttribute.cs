using System;

/// <summary>
/// Marks a serialized field that UI animation clips drive, naming the C# property the animation
/// sets instead of the bare field, so that the property's setter runs (e.g. starts a coroutine):
/// [AnimationProperty("StarAnimation")] private bool m_StarAnimation;
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class AnimationPropertyAttribute : Attribute
{
	#region Public

	public AnimationPropertyAttribute(string _PropertyName)
	{
		PropertyName = _PropertyName;
	}

	/// <summary>The property set when a curve drives the field.</summary>
	public string PropertyName { get; private set; }

	#endregion
}
