/*
 * Displays the book as one page in portrait or a two-page spread in landscape, reusing pooled
 * BPage objects. Font-size, orientation and night-mode events mark it dirty and call UpdatePage,
 * which maps the stored text offset to a page number for the current layout and redraws. NextPage
 * and PrevPage step the page number and redraw with a slide. CurrentBookState keeps page number
 * and offset in step in both directions.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BBook : CommonBehaviourWithEvents {
    public static readonly float margin = 0.08F;

    [SerializeField] GameObject pagePrefab;
    [SerializeField] Transform tLeftPage;
    [SerializeField] Transform tRightPage;
    [SerializeField] GameObject watermarksPortrait;
    [SerializeField] GameObject watermarksLandscape;
    [SerializeField] RectTransform menuPanel;

    public int marginPx;
    GameObject PageGameObject;
    BPage page;
    BPage leftPage;
    BPage rightPage;
    private Image bookBackGround;

    private List<BPage> _pagesPool = new List<BPage>();

    /// <summary>
    /// Set only by the event handlers; without it or force, UpdatePage returns at once.
    /// </summary>
    bool dirty = false;

    void Awake() {
        bookBackGround = GetComponent<Image>();
        // The margin is 8% of the smaller screen side, floored: a 1920x1080 screen gives
        // min(153.6, 86.4) = 86 px.
        marginPx = Mathf.FloorToInt(Mathf.Min(Screen.width * margin, Screen.height * margin));
    }

    void Start() {
        bookBackGround.color = AppNightModeEnabled ? new Color(.25F, .25F, .25F) : Color.white;
    }

    protected override void HandlerOrientationChange(DeviceOrientation orientation) {
        dirty = true;
        UpdatePage();
    }

    protected override void HandlerFontSizeChanged() {
        dirty = true;
        UpdatePage();
    }

    protected override void HandlerNightModeChanged() {
        dirty = true;
        bookBackGround.color = AppNightModeEnabled ? new Color(0.25F, 0.25F, 0.25F) : Color.white;

        UpdatePage();
    }

    PageRenderer _pageRenderer = null;
    PageRenderer pageRenderer {
        get {
            return _pageRenderer ?? (_pageRenderer = new PageRenderer(GameData.BookData)); 
        }
    }

    public void UpdatePage(bool force = false) {
        if (!dirty && !force) {
            return;
        }
        dirty = false;

        watermarksLandscape.SetActive(!IsPortrait);
        watermarksPortrait.SetActive(IsPortrait);

        // The offset, not the page number, survives layout changes: with the new font size and
        // orientation the provider may rewrite currentPageNum through the ref argument, so the
        // same place in the text is shown.
        GameData.BookData.PagesProvider.TryGetPageByOffsetIfReady(AppFontSize, IsPortrait, CurrentBookState.currentPageOffset, ref CurrentBookState.currentPageNum);
        ShowPage(CurrentBookState.currentPageNum);
    }

    /// <summary>
    /// Outgoing pages are handed to Destroy, which may still be sliding them while the new pages
    /// are shown.
    /// </summary>
    public void ShowPage(int n, BookPageAnimation anim = BookPageAnimation.None) {
        if (page != null) {
            page.Destroy(anim);
        }
        if (leftPage != null) {
            // For a rightward slide, the outgoing left page's mask and background are stretched
            // past its right edge (anchor x 1.11 and 1.50); zeroing offsetMax lets the anchors
            // alone set that edge.
            if (anim == BookPageAnimation.ToRight) {
                RectTransform rtMask = (RectTransform)leftPage.mask.transform;
                rtMask.anchorMax = new Vector2(1.11F, rtMask.anchorMax.y);
                rtMask.offsetMax = Vector2.zero;

                RectTransform rtBackground = (RectTransform)leftPage.background.transform;
                rtBackground.anchorMax = new Vector2(1.50F, rtBackground.anchorMax.y);
                rtBackground.offsetMax = Vector2.zero;
            }
            leftPage.Destroy(anim);
        }
        if (rightPage != null) {
            if (anim == BookPageAnimation.ToRight) {
                RectTransform rt = (RectTransform)rightPage.mask.transform;
                rt.anchorMin = new Vector2(-.5F, rt.anchorMin.y);
                rt.offsetMin = Vector2.zero;
            }
            rightPage.Destroy(anim);
        }

        if (IsPortrait) {
            ShowSinglePage(n, anim);
        }
        else {
            ShowDoublePage(n, anim);
        }

        // Lets assets that nothing references any more, such as sprites of cleared page images, be
        // released.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Reuses the first inactive pooled page or instantiates a new one; pages rejoin the pool when
    /// BPage deactivates them.
    /// </summary>
    BPage GetPageFromPool(Transform parent, int idx = 0) {
        BPage bPage = null;
        foreach (var _p in _pagesPool) {
            // A page still sliding off stays active until its coroutine ends, so it is skipped
            // here and a new page may be created.
            if (!_p.gameObject.activeInHierarchy) {
                bPage = _p;
                break;
            }
        }

        if (bPage == null) {
            GameObject bPageGameObject = Instantiate(pagePrefab);
            bPage = bPageGameObject.GetComponent<BPage>();

            _pagesPool.Add(bPage);
        }

        bPage.transform.SetParent(parent);
        if (idx > 0) {
            bPage.transform.SetSiblingIndex(idx);
        }
        else {
            bPage.transform.SetAsFirstSibling();
        }
        bPage.gameObject.SetActive(true);

        return bPage;
    }

    void ShowSinglePage(int n, BookPageAnimation anim = BookPageAnimation.None) {
        page = GetPageFromPool(transform, 1);
        page.MarginPx = marginPx;

        GameData.BookData.PagesProvider.TryGetPageOffsetByNumIfReady(AppFontSize, IsPortrait, n, ref CurrentBookState.currentPageOffset);
        pageRenderer.Render(AppFontSize, IsPortrait, page, n);
        CurrentBookState.currentPageNum = n;
    }

    void ShowDoublePage(int n, BookPageAnimation anim = BookPageAnimation.None) {
        int pagesCount = GameData.BookData.PagesProvider.GetPagesCount(AppFontSize, IsPortrait);

        // Spreads always start on an even page: asking for page 5 shows 4 on the left and 5 on the
        // right.
        if (n % 2 == 1) {
            n -= 1;
        }

        leftPage = GetPageFromPool(tLeftPage);
        leftPage.MarginPx = marginPx;
        RectTransform rt = (RectTransform)leftPage.mask.transform;
        rt.anchorMax = new Vector2(1.5F, rt.anchorMax.y);
        rt.offsetMax = Vector2.zero;

        RectTransform rtBackground = (RectTransform)leftPage.background.transform;

        GameData.BookData.PagesProvider.TryGetPageOffsetByNumIfReady(AppFontSize, IsPortrait, n, ref CurrentBookState.currentPageOffset);
        pageRenderer.Render(AppFontSize, IsPortrait, leftPage, n);
        CurrentBookState.currentPageNum = n;


        // The right half stays empty when the left page is the last one, e.g. 5 pages and n = 4.
        if (n < pagesCount - 1) {
            n++;

            rightPage = GetPageFromPool(tRightPage);
            rightPage.MarginPx = marginPx;

            rtBackground = (RectTransform)rightPage.background.transform;
            rtBackground.anchorMin = new Vector2(-.5F, rtBackground.anchorMin.y);
            rtBackground.offsetMin = Vector2.zero;

            pageRenderer.Render(AppFontSize, IsPortrait, rightPage, n);
        }
    }

    /// <summary>
    /// In landscape the number moves one spread and is clamped to the last spread's left page,
    /// which is 6 both for 7 pages (pagesCount - 1) and for 8 pages (pagesCount - 2). From 6 with 8
    /// pages, 8 clamps back to 6, and because the number is unchanged nothing is redrawn.
    /// </summary>
    public void NextPage() {
        int pagesCount = GameData.BookData.PagesProvider.GetPagesCount(AppFontSize, IsPortrait);

        // hide next page but save it's position, so actually it's the next page :)
        tLeftPage.SetAsFirstSibling();

        int oldNum = CurrentBookState.currentPageNum;
        if (!IsPortrait) {
            CurrentBookState.currentPageNum += 2;

            if (pagesCount % 2 == 0) {
                CurrentBookState.currentPageNum = Mathf.Clamp(CurrentBookState.currentPageNum, 0, pagesCount - 2);
            } else {
                CurrentBookState.currentPageNum = Mathf.Clamp(CurrentBookState.currentPageNum, 0, pagesCount - 1);
            }
        }
        else {
            CurrentBookState.currentPageNum++;
            CurrentBookState.currentPageNum = Mathf.Clamp(CurrentBookState.currentPageNum, 0, pagesCount - 1);
        }
        if (oldNum != CurrentBookState.currentPageNum) {
            ShowPage(CurrentBookState.currentPageNum, BookPageAnimation.ToLeft);
        }
    }

    /// <summary>
    /// Steps back one page or one spread, clamped at 0; from page 0 the number stays 0 and no
    /// redraw happens.
    /// </summary>
    public void PrevPage() {
        int pagesCount = GameData.BookData.PagesProvider.GetPagesCount(AppFontSize, IsPortrait);

        // hide next page but save it's position, so actually it's the next page :)
        tRightPage.SetAsFirstSibling();

        int oldNum = CurrentBookState.currentPageNum;
        CurrentBookState.currentPageNum -= (IsPortrait ? 1 : 2);
        CurrentBookState.currentPageNum = Mathf.Clamp(CurrentBookState.currentPageNum, 0, pagesCount - 1);
        if (oldNum != CurrentBookState.currentPageNum) {
            ShowPage(CurrentBookState.currentPageNum, BookPageAnimation.ToRight);
        }
    }
}
