/// <summary>
/// HD menu bar variant with zero padding and the pokerist_title_hd title style.
/// </summary>
public class UIMenuBarHDPokerist : UIMenuBarHD
{
    protected override float Padding
    {
        get { return 0f; }
    }

    protected override UIStyle TitleStyle
    {
        get { return UIRender.GetStyle("pokerist_title_hd"); }
    }
}
