/*
 * Shows an HTML page from the given address inside an inner frame.
 */
using UnityEngine;

internal class UIStoreTerms : UINode
{
    public static UIStoreTerms Create(UINode _Parent, string _ID, Rect _Rect, string _TermsURL)
    {
        UIStoreTerms tInstance = UITools.CreateObject<UIStoreTerms>(_Parent, _ID);
        tInstance.Create(_Rect, _TermsURL);
        return tInstance;
    }

    public void Create(Rect _Rect, string _URL)
    {
        Create(_Rect);

        UIUtils.CreateInnerFrame(this, RectInLCS, delegate(Rect _Area)
        {
            // The page is inset by 10 on the left and on the right.
            UIHtmlPage.Create(this, "view", new Rect(_Area.x + 10, _Area.y, _Area.width - 20, _Area.height), _URL, true);
        }, false);
    }
}
