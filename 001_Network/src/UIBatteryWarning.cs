/// <summary>
/// Shows a non-interactive battery icon that blinks and persists across scene loads. Instantiate
/// creates the node, builds the image, and makes it ignore events. DoAwake registers it as a render
/// group at BatteryWarning priority, and DoDestroy unregisters it. A critical warning uses a
/// centred rect half the viewport's size; a low warning fills the whole viewport.
/// </summary>
public class UIBatteryWarning : UINode
{
	#region Constants

	private const float ANIMATION_PERIOD = 1.0f;
	private const float VISIBILITY_TIME = .3f;

	#endregion

	#region Events

	public override UIEventType SupportEvents
	{
		get { return UIEventType.Invalid; }
	}

	#endregion

	public static UIBatteryWarning Instantiate( bool _Critical )
	{
		UIBatteryWarning warning = Utility.CreateObject<UIBatteryWarning>( null, "battery_warning" );

		warning.Create( _Critical );

		warning.IgnoreEvents = true;

		return warning;
	}

	#region Non-public methods

	private void Create (bool _Critical)
	{
		UIImage.Create( this, "battery_icon", _Critical ? new UnityEngine.Rect( UICamera.viewPort.center.x - UICamera.viewPort.width / 4, 
													UICamera.viewPort.center.y - UICamera.viewPort.height / 4,
													UICamera.viewPort.width / 2,
													UICamera.viewPort.height / 2 ) : UICamera.viewPort, 
														UIRender.GetStyle( _Critical ? "battery_critical" : "battery_low" ) );
	}

	private void Update()
	{
		// Visible for the first 0.3 s of each 1 s period. For example, time 2.25 gives remainder
		// 0.25, so alpha is 1; time 2.5 gives 0.5, so alpha is 0.
		int alpha = ( ( UnityEngine.Time.time % ANIMATION_PERIOD ) > VISIBILITY_TIME ) ? 0 : 1;
		SetAlpha( alpha );
	}

	#endregion

	protected override void DoAwake()
	{
		base.DoAwake();

		UIRender.RegisterGroup( this, UICamera.viewPort, UIPriority.BatteryWarning );

		UnityEngine.Object.DontDestroyOnLoad( this );
	}

	protected override void DoDestroy()
	{
		base.DoDestroy();

		UIRender.UnregisterGroup( this );
	}

	#region Debug

	private void CreateView()
	{
	}

	#endregion
}
