/*
 * Shows an HTML page fetched over HTTP inside a UI node. Create stores the request and starts the
 * LoadContent coroutine. That coroutine shows a loader and waits for the GET. It then builds
 * either a clipped draggable view with a scroll bar or a plain vertical list, and hands the
 * response text to a UIHtml.DOM parser. DOM size changes resize this node and are re-raised
 * through OnSizeChanged. Until a load succeeds, enabling the node again clears its children and
 * starts the load over.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIHtmlPage : UINode
{
    /// <summary>
    /// Vertical list that the DOM fills. Its parent is the draggable view when the page is
    /// draggable, otherwise this node.
    /// </summary>
    private UILinkedList m_Content;
    private UIDraggable m_Draggable;
    private bool m_DraggablePage;
    /// <summary>
    /// Set only after a successful parse, so DoEnable retries after HTTP errors, parse errors or an
    /// interrupted load.
    /// </summary>
    private bool m_IsLoaded;
    private string m_Request = string.Empty;

    /// <summary>
    /// Raised once after a successful parse, and again each time the DOM reports a size change.
    /// </summary>
    public event Action OnSizeChanged;

    public UIHtmlPage()
    {
    }

    public static UIHtmlPage Create(UINode _Group, string _ID, Rect _Rect, string _Url, bool _DragablePage = true)
    {
        UIHtmlPage uihtmlPage = UITools.CreateObject<UIHtmlPage>(_Group, _ID);
        uihtmlPage.Create(_Rect, _Url, _DragablePage);
        return uihtmlPage;
    }

    public static float DEPTH_WIDTH
    {
        get
        {
            return 50f;
        }
    }

    public static int NUM_LINES_PER_ITEM
    {
        get
        {
            return 2;
        }
    }

    public void Create(Rect _Rect, string _Request, bool _DrggablePage)
    {
        base.Create(_Rect);
        this.m_DraggablePage = _DrggablePage;
        this.m_Request = _Request;
        this.StartCoroutine(this.LoadContent(this.m_Request));
    }

    protected override void DoEnable()
    {
        base.DoEnable();
        // Retries only when a request was given and no load has succeeded yet.
        if (!this.m_IsLoaded && !string.IsNullOrEmpty(this.m_Request))
        {
            // Clears the loader, error text or partial content from the earlier attempt so they do
            // not pile up.
            this.RemoveAllNodes();
            this.StartCoroutine(this.LoadContent(this.m_Request));
        }
    }

    protected override void DoDisable()
    {
        base.DoDisable();
        // m_Draggable exists only after a load in draggable mode, hence the check.
        if (this.m_Draggable.IsNotNULL())
        {
            this.m_Draggable.ResetMoves();
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        // Stops LoadContent so it does not keep building children on a destroyed node.
        this.StopAllCoroutines();
    }

    private IEnumerator LoadContent(string _Url)
    {
        UIHtmlPage uiHtmlPage = this;
        UILoader loader = UILoader.Create(uiHtmlPage, "loader", uiHtmlPage.RectInLCS, string.Empty, (UIStyle)null, (UIStyle)null, 0.0f);
        HttpManager.Request www = (HttpManager.Request)null;
        // The callback stores the finished request in www, and the yield waits until the GET
        // completes.
        yield return (object)HttpManager.GETCoroutine("html", _Url, (Action<HttpManager.Request>)(_Request => www = _Request), false, true);
        // The node may be destroyed while the request runs, so the coroutine stops before touching
        // it.
        if (this.IsNULL())
        {
            yield break;
        }
        else if (!string.IsNullOrEmpty(www.error))
        {
            this.OnError(www.error);
        }
        else
        {
            float startTime = Time.realtimeSinceStartup;
            if (!string.IsNullOrEmpty(www.text))
            {
                if (this.m_DraggablePage)
                {
                    this.m_Draggable = UIDraggable.Create(uiHtmlPage, "html_view", uiHtmlPage.RectInLCS, new Vector2(0.0f, 1f), false);
                    this.m_Content = UILinkedList.Create((UINode)this.m_Draggable, "html_content", new Rect(0.0f, 0.0f, this.m_Draggable.Rect.width, this.m_Draggable.Rect.height), UILinkedList.Direction.Vertical);
                    this.m_Draggable.EnableAttribute(UIAttributeClipping.ID, true);
                    this.m_Draggable.Movable = this.m_Content;
                }
                else
                {
                    this.m_Content = UILinkedList.Create(uiHtmlPage, "html_content", uiHtmlPage.RectInLCS, UILinkedList.Direction.Vertical);
                }
                // The content stays hidden while the DOM is built, and is shown only after a
                // successful parse.
                this.m_Content.gameObject.SetActive(false);
                if (this.m_Draggable.IsNotNULL())
                {
                    UIScrollView.Create(uiHtmlPage, "scroll_view", uiHtmlPage.RectInLCS, (UIDraggable)this.m_Draggable, new Vector2(10f, 0.0f), UIScrollView.Oreintation.Vertical);
                }
                UIHtml.DOM dom = UIHtml.DOM.Create((UINode)this.m_Content, www.text, _Url);
                dom.OnSizeChanged += new Action(this.OnPageChangeSize);
                // Waits for the parse to finish before checking dom.Error.
                yield return (object)this.StartCoroutine(dom.ParseCoroutine(uiHtmlPage));
                if (dom.Error != UIHtml.Error.None)
                {
                    this.OnError(Language.Get("ERROR_CANT_LOAD_DATA", false));
                }
                else
                {
                    // The loader is removed only here. On an error, OnError's RemoveAllNodes
                    // clears it instead.
                    loader.Remove(-1f);
                    this.m_Content.gameObject.SetActive(true);
                    this.m_Content.CommitChanges();
                    if (this.OnSizeChanged != null)
                    {
                        this.OnSizeChanged();
                    }
                    this.m_IsLoaded = true;
                }
            }
            Print.Log((object)("Parse time: " + (Time.realtimeSinceStartup - startTime).ToString() + " sec"));
        }
    }

    private void OnPageChangeSize()
    {
        // Only the height follows the content. Position and width are kept.
        this.Rect = new Rect(this.Rect.x, this.Rect.y, this.Rect.width, this.m_Content.Rect.height);
        if (this.OnSizeChanged == null)
        {
            return;
        }
        this.OnSizeChanged();
    }

    private void OnError(string _Error)
    {
        this.RemoveAllNodes();
        // A fixed localized message is shown; the _Error text itself is not displayed.
        UIText uiText = UIText.Create(this, "error", this.RectInLCS, Language.Get("HELP_CENTER_CANT_LOAD_PAGE", false), UIRender.GetStyle("menu_message_label"), false, new int?());
    }
}
