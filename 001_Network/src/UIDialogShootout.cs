/// <summary>
/// Class for shootout dialog.
/// </summary>
public class UIDialogShootout
{
    /// <summary>
    /// Call to create dialog description.
    /// </summary>
    /// <returns>Dialog.</returns>
	public static UIDialogModal Instantiate()
    {
        // Fixed dialog size in UI units.
        UISize size = new UISize(896, 530);

        return UIDialogNotification.Instantiate<UIShootout>(_DefaultSize: size);
    }
}
