/// <summary>
/// Class for showing replay list dialog.
/// </summary>
public class UIDialogReplayList
{
    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    public static string ID { get { return "UIDialogReplayList"; } }

    /// <summary>
    /// Call to create dialog description.
    /// </summary>
    /// <param name="_Recorder">Recorder.</param>
    public static void Instantiate(ReplayRecorder _Recorder)
    {
        // The close action captures dialog by reference and does nothing if the dialog is already
        // gone.
        UIDialogModal dialog = null;
        System.Action close = () =>
        {
            if (dialog.IsNotNULL())
            {
                dialog.Remove();
            }
        };

        dialog = UIDialogModal.Instantiate(ID, new UISize(920, 577), (dialog_rect) =>
        {
            return UIWindowFrame.Create(null, "window_replay_list", dialog_rect, (frame, frame_rect) =>
            {
                UIReplayList replayList = UIReplayList.Create(frame, "frame_replay_list", frame_rect, _Recorder, close);

                return replayList.Rect;
            },
            close);
        }, 
        hide_delay: 3f);

        // Closing the replay table also closes this list. The handler is never removed here.
        _Recorder.OnReplayTableClosed += close;
    }
}
