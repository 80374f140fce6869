using UnityEngine;



/// <summary>
/// GUI player view for landscape modus.
/// </summary>
public abstract class GUIPlayerViewLandscape : GUIPlayerView {
    #region Properties
    /// <summary>
    /// Gets the default width of the GameObject.
    /// </summary>
    /// <value>The default width.</value>
    public static float DEFAULT_WIDTH {
	    get { return 220; }
    }
		
    /// <summary>
    /// Gets the default height of the GameObject.
    /// </summary>
    /// <value>The default height.</value>
    public static float DEFAULT_HEIGHT {
	    get { return 80; }
    }
    
    /// <summary>
    /// Gets the default offset of the avatar graphic inside the background graphic.
    /// </summary>
    /// <value>The default avatar offset.</value>
    public static float DEFAULT_AVATAR_OFFSET {
	    get { return 20; }
    }
    
    /// <summary>
    /// Gets the user name rectangle in the local coordinate system.
    /// </summary>
    /// <value>The user name rectangle.</value>
    protected override Rect NameRect {
	    get { 
			Rect avatar = AvatarRect;			
			// The name fills the width to the right of the avatar. With the defaults that is 220 -
			// 100 = 120 wide.
			return new Rect(avatar.xMax,
				0,
				this.RectInLCS.width - avatar.xMax,
				this.RectInLCS.height / 3); } // Render by /3 gesetzt, weil das erste Drittel von oben verwendet wird.
    }
    
    /// <summary>
    /// Gets the avatar rectangle in the local coordinate system.
    /// </summary>
    /// <value>The avatar rectangle.</value>
    protected override Rect AvatarRect {
	    get { 
			// The avatar is square, with each side equal to the panel height, and sits
			// m_DefaultAvatarOffset from the left. With the 220x80 default and offset 20, it spans
			// x 20 to 100.
			return new Rect(m_DefaultAvatarOffset,
						0,
						this.RectInLCS.height,
						this.RectInLCS.height); }
    }
    
    /// <summary>
    /// Gets the money amount rectangle in the local coordinate system.
    /// </summary>
    /// <value>The money amount rectangle.</value>
    protected override Rect MoneyRect {
	    get { 
			Rect avatar = AvatarRect;					
			// The money row starts at NameRect.yMax, so it takes the second third of the height.
			// For height 80 that is y 26.7 to 53.3, and the bottom third stays empty.
			return new Rect(avatar.xMax,
				NameRect.yMax,
				this.RectInLCS.width - avatar.xMax,
				this.RectInLCS.height / 3); }
    }
    #endregion
	
	#region Constructor
    /// <summary>
    /// Create the specified _Rect, _Table, _Player, _ShowOwnPlayer and _Orientation.
    /// </summary>
    /// <param name="_Rect">_ rect.</param>
    /// <param name="_Table">_ table.</param>
    /// <param name="_Player">_ player.</param>
    /// <param name="_ShowOwnPlayer">_ show own player.</param>
    /// <param name="_Orientation">_ orientation.</param>
    protected void Create(Rect _Rect, Table _Table, PlayerBase _Player, bool _ShowOwnPlayer, PlayerViewOrientation _Orientation) {
	    // Setting default values. Use the PlayerViews render-GameObject to override it.
	    m_DefaultWidth = DEFAULT_WIDTH;
	    // These static defaults are copied into instance fields so that the render GameObject can
	    // override them per view.
	    m_DefaultHeight = DEFAULT_HEIGHT;
	    m_DefaultAvatarOffset = DEFAULT_AVATAR_OFFSET;
	    m_BackgroundStyle = UIRender.GetStyle("game_opponent_area_landscape_hd");
	    
        // Defaults must be assigned before base.Create runs, since the base may size the panel and
        // place the avatar from them during creation.
        base.Create(_Rect, _Table, _Player, _ShowOwnPlayer, _Orientation, true);
    }
    #endregion
}
