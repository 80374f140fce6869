/// <summary>
/// HD menu bar variant with 2-unit padding and the roulettist_title_hd title style.
/// </summary>
public class UIMenuBarHDRoulettist : UIMenuBarHD
{
    protected override float Padding
    {
        get { return 2f; }
    }

    protected override UIStyle TitleStyle
    {
        get { return UIRender.GetStyle("roulettist_title_hd"); }
    }
}
