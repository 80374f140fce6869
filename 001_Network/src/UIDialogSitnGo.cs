/// <summary>
/// Class for sit for 'n' go dialog.
/// </summary>
public class UIDialogSitnGo
{
    /// <summary>
    /// Call to create dialog description.
    /// </summary>
    /// <returns>Dialog.</returns>
	public static UIDialogModal Instantiate()
    {
        // Uses the notification dialog's default size.
        return UIDialogNotification.Instantiate<UISitnGo>();
    }
}
