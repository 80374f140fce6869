/*
 * Base for list header rows: Create draws a title, a description and a divider, and reads the
 * abstract Title and Description while it runs, so a subclass must have its data ready before
 * calling base Create.
 */
using UnityEngine;

public abstract class UIAchievementListItem : UIObjectsListItem
{
    protected virtual Rect TitleRect
    {
        get { return new Rect(35f, 16.5f, RectInLCS.width - 65, 36); }
    }

    protected virtual Rect DescriptionRect
    {
        // Reuses the title width so both texts wrap at the same right margin.
        get {  return new Rect(35, 35, TitleRect.width, 74); }
    }

    protected virtual Rect SeparatorRect
    {
        get { return new Rect(25, 98, RectInLCS.width - 50, 2); }
    }

    protected abstract string Title { get; }
    protected abstract string Description { get; }

    public override void Create(Rect _Rect)
    {
        base.Create(_Rect);

        OptimizeStrategy = UIOptimizeStrategy.Parallel;
        
        UIText.Create(this,"title",TitleRect,Title,UIRender.GetStyle("achievements_all_title_text"));

        UIText.Create(this,"description",DescriptionRect,Description,UIRender.GetStyle("achievements_all_descr_text"));

        UIImage.Create(this,"achievement_separator",SeparatorRect,UIRender.GetStyle("achievement_divider"));
    }
}
