/*
 * Opens a 900 by 580 modal, keyed by UIDefaultAvatar.ID, whose content is the default avatar
 * picker. The close action is shared by the frame and the content. Nothing is returned, so only
 * that action can remove the dialog.
 */
using System;

public class UIDialogAvatar
{
    public UIDialogAvatar ()
    {
    }

	public static void Instantiate ()
	{
        UIDialogModal dialog = null;
        Action actionClose = () =>
        {
            if ( ExtensionUINode.IsNotNULL ( dialog ) )
            {
                dialog.Remove ( false );
            }
        };
        
        dialog = UIDialogModal.Instantiate ( UIDefaultAvatar.ID,
                                             new UISize( 900, 580 ),
                                             _DialogRect => 
            UIWindowFrame.Create ( null, "window", _DialogRect,
                                   ( _Frame, _FrameRect ) 
            => 
            {
                UIDefaultAvatar cont = UIDefaultAvatar.Create ( _Frame, "avatar",
                                                               _FrameRect,
                                                               actionClose );
                return cont.Rect;
            }, actionClose ) );
	}
}
