/*
 * In-book overlay with a top panel and a main menu whose visibility lives in the Animator bools
 * TopPanelShow and MenuShow. Update refreshes a clock label about once a second. ShowMenu sets the
 * page slider from the saved page, then fills the chapter and "page X of Y" labels from it. Moving
 * the slider turns the book and refreshes both labels. The navigation methods hide the panels and
 * hand off to ScreenManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SmartLocalization;

public class BookMenuController : CommonBehaviour {
    private Animator _animator;
    [SerializeField]
    private Text _timeText;
    [SerializeField]
    private Text _locationText;
    [SerializeField]
    private Slider _pageSlider;
    [SerializeField]
    private Text _sliderText;
    [SerializeField]
    private RectTransform rtMenuButton;
    [SerializeField]
    private RectTransform rtMenuPanel;

    /// <summary>
    /// Seconds left until the clock label refreshes. Starting at 1 means the label is first written
    /// about one second after load.
    /// </summary>
    private float _updateTimer = 1;

    private void Awake() {
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Counts down by frame time. At zero or below it writes the time and resets to a full second,
    /// dropping any overshoot.
    /// </summary>
    private void Update() {
        if (_updateTimer > 0) _updateTimer -= Time.deltaTime;
        else {
            DateTime time = DateTime.Now;
            // Pads to two digits: 9 becomes "09".
            string hour = time.Hour < 10
                ? "0" + time.Hour
                : time.Hour.ToString();

            string minutes = time.Minute < 10
                ? "0" + time.Minute
                : time.Minute.ToString();

            // A string plus a char concatenates, giving for example "09:05".
            _timeText.text = hour + ':' + minutes;
            _updateTimer = 1;
        }
    }

    public bool TopPanelVisible {
        get {
            return _animator.GetBool("TopPanelShow");
        }
    }

    public bool MenuVisible {
        get {
            return _animator.GetBool("MenuShow");
        }
    }

    private void NightModeChange() {
        Settings.NightModeEnabled = !Settings.NightModeEnabled;
    }

    private void FontSizeChange() {
        Settings.FontSize = Settings.FontSize == SettingsFontSize.Large
            ? SettingsFontSize.Normal
            : SettingsFontSize.Large;
    }

    /// <summary>
    /// The slider runs from 1 to the page count, halved in landscape where one step is a spread.
    /// Example: 101 pages in landscape give max 50 by integer division, and page index 7 gives
    /// value 7/2+1 = 4.
    /// </summary>
    private void UpdatePageSlider() {
        _pageSlider.minValue = 1;

        int bookPagesCount = GameData.BookData.PagesProvider.GetPagesCount(AppFontSize, IsPortrait);
        bookPagesCount = IsPortrait ? bookPagesCount : bookPagesCount / 2;
        _pageSlider.maxValue = bookPagesCount;
        _pageSlider.value = IsPortrait ? CurrentBookState.currentPageNum + 1 : (CurrentBookState.currentPageNum / 2) + 1;
    }

    /// <summary>
    /// Builds a chapter caption for the current reading offset.
    /// </summary>
    private void UpdateSliderText() {
        int offset = CurrentBookState.currentPageOffset;

        string text = string.Empty;
        TocEntry current = null;
        int index = -1;
        // Keeps the last entry in list order whose offset does not exceed the current one. If none
        // matches, the first entry is used and index stays -1, so no parents are collected.
        for (int i = 0; i < GameData.BookData.toc.Count; i++) {
            if (offset >= GameData.BookData.toc[i].offset) {
                current = GameData.BookData.toc[i];
                index = i;
            }
        }
        if (current == null) current = GameData.BookData.toc[0];

        //Возьмем предыдущие главы
        var parents = new System.Collections.Generic.Dictionary<int, string>();
        // Up to the current entry, each smaller level keeps the name of its last entry. For levels
        // [1 Part I, 2 Ch1, 1 Part II, 2 Ch3, 3 Sec] at Sec, the parents are Part II and Ch3,
        // joined with ". ".
        for (int i = 0; i <= index; i++) {
            if (GameData.BookData.toc[i].level < current.level) {
                parents[GameData.BookData.toc[i].level] = GameData.BookData.toc[i].name;
            }
        }
        foreach (var p in parents) text += p.Value + ". ";
        text += current.name;
        if (!string.IsNullOrEmpty(current.subheader)) {
            text += " " + current.subheader;
        }
        // Longer than 35 characters is cut to 34 plus "...", so a 36-character caption becomes 37
        // characters.
        if (text.Length > 35) text = text.Substring(0, 34) + "...";
        _sliderText.text = text;
    }

    private void UpdateLocationText() {
        string textPage = LanguageManager.Instance.GetTextValue("menu.book.page");
        string textFrom = LanguageManager.Instance.GetTextValue("menu.book.from");
        string textFromEnd = LanguageManager.Instance.GetTextValue("menu.book.fromend");
        // TrimEnd removes trailing whitespace, such as the separator left before an empty final
        // piece.
        _locationText.text = string.Format("{0} {1} {2} {3} {4}", 
                                            textPage,
                                            _pageSlider.value,
                                            textFrom,
                                            _pageSlider.maxValue,
                                            textFromEnd)
                                      .TrimEnd();
    }

    /// <summary>
    /// UpdatePageSlider runs first because UpdateLocationText reads the slider's value and maximum.
    /// MenuShow is still false while the slider value is set.
    /// </summary>
    public void ShowMenu() {
        UpdatePageSlider();
        _animator.SetBool("MenuShow", true);
        UpdateSliderText();
        UpdateLocationText();
    }

    public void ShowTopPanel() {
        _animator.SetBool("TopPanelShow", true);
    }

    public void HideMainMenu() {
        _animator.SetBool("MenuShow", false);
    }

    public void HideTopPanel() {
        _animator.SetBool("TopPanelShow", false);
    }

    public void HideNow() {
        _animator.SetTrigger("Hide");
    }

    private void HideMenu() {
        HideTopPanel();
        HideMainMenu();
    }

    /// <summary>
    /// Back closes the top panel first if it is open, otherwise the main menu, so panels close one
    /// press at a time.
    /// </summary>
    public void MenuBack() {
        if (_animator.GetBool("TopPanelShow")) {
            HideTopPanel();
        } else HideMainMenu();
    }

    public void ShowSettings() {        
        ScreenManager.ShowSettings();
        HideMenu();
    }

    public void ShowBookContents() {
        HideMenu();
        ScreenManager.ShowBookContents();
    }

    public void ShowShop() {
        HideMenu();
        ScreenManager.ChangeScreen(AppScreen.Shop);
    }

    /// <summary>
    /// Ignores calls while MenuShow is false, so a value set before ShowMenu raises MenuShow does
    /// not move the book.
    /// </summary>
    public void PageSlide() {
        if (_animator.GetBool("MenuShow")) {
            // In landscape, slider value 4 gives index 3 and page 6, the left page of the fourth
            // spread.
            int pageIndex = (int)_pageSlider.value - 1;
            BBook.ShowPage(pageIndex * (IsPortrait ? 1 : 2), BookPageAnimation.None);
            UpdateLocationText();
            UpdateSliderText();
        }
    }
}
