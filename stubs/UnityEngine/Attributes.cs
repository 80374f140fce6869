// Part of the engine stand-in: Unity is the host and is not rebuilt; this assembly does what the scripts rely on.
using System;

namespace UnityEngine {
	/// <summary>Marks a non-public field as saved with the object; Instantiate copies such fields to the clone.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}

	/// <summary>Where the editor lists a component; no effect at run time.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { componentMenu = menuName; }

		public string componentMenu { get; private set; }
	}

	/// <summary>Lets a script run in the editor; no effect at run time.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}
}
