/*
 * A label that shows a localised card combination name and starts hidden. Show activates the node
 * and updates the text only when a combination is given; Hide deactivates it.
 */
using UnityEngine;

public class UICardCombinationLabel : UINode
{
    private UILabel m_Label;
   
    public static UICardCombinationLabel Create(UINode _Group, Rect _Rect, CardCombination _Combination)
    {
        var node = UITools.CreateObject<UICardCombinationLabel>(_Group, "CardCombinationRoot");
        node.Create(_Rect, _Combination);
        return node;
    }

    public void Create(Rect _Rect, CardCombination _Combination)
    {
        base.Create(_Rect);
        m_Label = UILabel.Create(this, "CardCombinationLabel", RectInLCS, string.Empty, UIRender.GetStyle("card_combination"));
        Hide();
    }

    public void Show(CardCombination? _Combination )
    {
        if (m_Label.IsNotNULL())
        {
            // A null combination keeps the previous text and only shows the label.
            if (_Combination != null)
            {
                m_Label.Text = ExtensionCardCombination.ToLocalizedName(_Combination.Value);
            }
            gameObject.SetActive(true);
        }
    }


    public void Hide()
    {
        if (m_Label.IsNotNULL())
        {
            // Hiding is skipped if the label was never created, just as in Show.
            gameObject.SetActive(false);
        }

    }
}
