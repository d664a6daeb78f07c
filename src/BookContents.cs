/*
 * Table-of-contents screen. On start and on every orientation change it recomputes each entry's
 * page for the current font size and orientation, then rebuilds one row per entry. Each row's
 * click goes to ShowPage, which writes the page and offset into the current book's saved state and
 * returns to the previous screen. The night-mode handler recolours the background and title.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BookContents : CommonBehaviourWithEvents {

    [SerializeField]
    private GameObject _bookContentItem;
    [SerializeField]
    private RectTransform _rtContent;
    [SerializeField]
    private RectTransform rtBackButton;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Image _background;

    private List<BookContentItemCtrl> _listItemCtrl = new List<BookContentItemCtrl>();

    protected override void HandlerNightModeChanged() {
        if (AppNightModeEnabled) {
            _background.color = new Color(0.25f, 0.25f, 0.25f, 1);
            _title.color = Color.white;
        } else {
            _background.color = Color.white;
            _title.color = new Color(0.195f, 0.195f, 0.195f, 1f);
        }
    }

    /// <summary>
    /// Page numbers depend on orientation, so the whole list is rebuilt.
    /// </summary>
    protected override void HandlerOrientationChange(DeviceOrientation orientation) {
        ShowContent();
    }

    /// <summary>
    /// Applies the current theme and builds the list right away instead of waiting for a change
    /// event.
    /// </summary>
    private void Start() {
        _title.text = GameData.BookData.name;
        HandlerNightModeChanged();
        HandlerOrientationChange(DeviceOrientation.Unknown);
    }

    /// <summary>
    /// Unhooks every row so none keeps a delegate pointing at this destroyed screen.
    /// </summary>
    private void OnDestroy() {
        foreach (BookContentItemCtrl itemCtrl in _listItemCtrl) {
            itemCtrl.OnClick -= ShowPage;
        }
    }

    public void ToText() {
        ScreenManager.GoToPrevScreen();
    }

    /// <summary>
    /// page is the zero-based index from BookContentItemCtrl.Page.
    /// </summary>
    public void ShowPage(int page) {
        CurrentBookState.currentPageNum = page;
        // The offset field is passed by ref, so the provider writes straight into the saved book
        // state.
        GameData.BookData.PagesProvider.TryGetPageOffsetByNumIfReady(AppFontSize, IsPortrait, page, ref CurrentBookState.currentPageOffset);
        ScreenManager.GoToPrevScreen();
    }

    public void ShowContent() {
        _title.text = GameData.BookData.name;
        if (!IsPortrait) {
            _title.resizeTextMaxSize = 44;
        } else {
            _title.resizeTextMaxSize = 32;
        }

        // Page numbers are refreshed before any rows are built, because SetItem reads toc.page.
        var pagedToc = GetPagedToc();
        foreach (var itemCtrl in _listItemCtrl) {
            itemCtrl.OnClick -= ShowPage;
        }
        // Old rows are unhooked and dropped from the list first. Destroy only takes effect at the
        // end of the frame, so the old children stay under _rtContent until then.
        _listItemCtrl.Clear();
        foreach (Transform child in _rtContent.transform) {
            Destroy(child.gameObject);
        }
        TocEntry toc;
        GameObject go;
        BookContentItemCtrl itemCtrl1;
        // Starts at 1, so the first TOC entry never gets a row.
        for (int i = 1; i < pagedToc.Count; i++) {
            toc = pagedToc[i];
            go = Instantiate(_bookContentItem);
            go.transform.SetParent(_rtContent.transform, false);
            itemCtrl1 = go.GetComponent<BookContentItemCtrl>();
            itemCtrl1.SetItem(toc);
            itemCtrl1.OnClick += ShowPage;
            _listItemCtrl.Add(itemCtrl1);
        }
    }

    /// <summary>
    /// Updates page on each shared TOC entry in place and returns the same list, not a copy. Every
    /// later reader of BookData.toc sees the new numbers.
    /// </summary>
    private List<TocEntry> GetPagedToc() {
        bool portrait = IsPortrait;
        foreach (var toc in GameData.BookData.toc) {
            GameData.BookData.PagesProvider.TryGetPageByOffsetIfReady(AppFontSize, portrait, toc.offset, ref toc.page);
        }
        return GameData.BookData.toc;
    }
}
