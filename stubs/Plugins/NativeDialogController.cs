// Stand-in for the native dialog plugin (Prime31-style native alerts) whose alert events the
// scripts listen to. No native alert is ever shown here, so the events are never raised.
using System;

public static class NativeDialogController
{
#pragma warning disable 0067
	/// <summary>
	/// An alert button was pressed, with the button's title.
	/// </summary>
	public static event Action<string> alertButtonClickedEvent;

	/// <summary>
	/// An alert was dismissed without a button.
	/// </summary>
	public static event Action alertCancelledEvent;
#pragma warning restore 0067
}
