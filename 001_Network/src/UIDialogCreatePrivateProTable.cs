using System;

/// <summary>
/// Class for creating pokeris pro table dialog.
/// </summary>
public class UIDialogCreatePrivateProTable
{
    /// <summary>
    /// Call to create dialog description.
    /// </summary>
    /// <param name="_Return">Return function.</param>
    /// <returns>Dialog.</returns>
	public static UIDialogModal Instantiate(Action _Return)
    {
        return UIDialogNotification.Instantiate((_Group, _ID, _Rect, _Close) =>
        {
            return UICreatePrivateProTable.Create(_Group, _ID, _Rect, _Close, _Return);
        }
        );
    }
}
