/*
 * Controls which app screen is shown in the book scene and follows device orientation. Awake fixes
 * the screen to portrait with autorotation off and starts a coroutine that sets the orientation
 * from the device. It also switches the localization library to the language in GameData's
 * settings and disables logging outside debug builds. Screens are kept on a stack whose bottom
 * entry is None. ChangeScreen instantiates screen prefabs, while the book object is only toggled.
 * GoToPrevScreen, also reached through Escape, pops and re-enters the screen below it, quitting
 * when None is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
    [SerializeField] private GameObject SettingsScreen;
    [SerializeField] private GameObject ShopScreen;
    [SerializeField] private GameObject BookContentScreen;
    [SerializeField] private GameObject ImageViewerScreen;
    [SerializeField] private BBook Book;
    [SerializeField] private BookMenuController Menu;

    GameData gameData;

    /// <summary>
    /// The empty default handler lets the event be raised without a null check.
    /// </summary>
    public event Action<DeviceOrientation> OnOrientationChange = (x) => { };

    public bool IsPortrait { get; private set; } = false;

    void Awake()
    {
	    // Autorotation is off because checkOrientation sets Screen.orientation itself, only for
	    // the four definite device orientations.
	    Screen.orientation = ScreenOrientation.Portrait;
	    Screen.autorotateToLandscapeLeft = false;
	    Screen.autorotateToLandscapeRight = false;
	    Screen.autorotateToPortrait = false;
	    Screen.autorotateToPortraitUpsideDown = false;
	    StartCoroutine(checkOrientation());

	    // GameData comes from the loader scene; if none exists, gameData is null and the next line
	    // throws.
	    gameData = FindObjectOfType<GameData>();
	    switch (gameData.Settings.Language)
	    {
		    case SystemLanguage.Russian:
				SmartLocalization.LanguageManager.Instance.ChangeLanguage("ru");
				break;
		    case SystemLanguage.Chinese:
		    case SystemLanguage.ChineseSimplified:
		    case SystemLanguage.ChineseTraditional:
				SmartLocalization.LanguageManager.Instance.ChangeLanguage("zh-CN");
				break;
		    default:
				SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
				break;
	    }
	    if (!Debug.isDebugBuild)
	    {
		    Debug.logger.logEnabled = false;
	    }
		screensStack = new Stack<AppScreen>();
    }

    void Start()
    {
	    // None is the bottom marker; GoToPrevScreen quits when popping reaches it.
	    screensStack.Push(AppScreen.None);
		ChangeScreen(AppScreen.Book);
	    // With the default LaunchNumber of 1, launch one skips the shop and leaves 0. Launch two
	    // shows the shop and resets the count to 3, then decrements it to 2. The shop therefore
	    // returns every third launch. The count is not saved here.
	    if (gameData.Settings.LaunchNumber <= 0)
	    {
		    gameData.Settings.LaunchNumber = 3;
		    ChangeScreen(AppScreen.Shop);
	    }
	    gameData.Settings.LaunchNumber--;
    }

	public void ShowMenu()
	{
		Menu.ShowMenu();
	}

    public void ShowSettings()
    {
        ChangeScreen(AppScreen.Settings);
    }

    public void ShowShop()
    {
        ChangeScreen(AppScreen.Shop);
    }

    public void ShowBookContents()
    {
        ChangeScreen(AppScreen.BookContents);
    }

    /// <summary>
    /// ChangeScreen runs first, so currentScreenGo is already the new viewer instance.
    /// </summary>
    public void ShowImage(Sprite Sprite, string description)
    {
        ChangeScreen(AppScreen.ImageViewer);
        BImageViewer iv = currentScreenGo.GetComponentInChildren<BImageViewer>();
        iv.ShowImage(Sprite, description);
    }

    /// <summary>
    /// The same screen is not pushed twice, which lets GoToPrevScreen re-enter the screen now on
    /// top without growing the stack. A screen shown before is destroyed, and going back makes it
    /// anew.
    /// </summary>
    public void ChangeScreen(AppScreen screen)
    {
	    if (screen != currentScreen)
	    {
		    screensStack.Push(screen);
	    }
	    if (currentScreenGo != null)
	    {
		    Destroy(currentScreenGo);
	    }
        // The book is a scene object toggled rather than instantiated, and it forces a page
        // refresh on return. Settings only hides the menu and leaves the book active, unlike the
        // other screens.
        switch (screen)
        {
            case AppScreen.Book:
                Book.gameObject.SetActive(true);
                Book.UpdatePage(force: true);
                break;
            case AppScreen.BookContents:
                currentScreenGo = Instantiate(BookContentScreen);
                Book.gameObject.SetActive(false);
                break;
            case AppScreen.ImageViewer:
                currentScreenGo = Instantiate(ImageViewerScreen);
                Book.gameObject.SetActive(false);
                break;
            case AppScreen.Settings:
				Menu.HideNow();
                currentScreenGo = Instantiate(SettingsScreen);
                break;
            case AppScreen.Shop:
                currentScreenGo = Instantiate(ShopScreen);
                Book.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// With stack None, Book, Shop, popping leaves Book on top, and ChangeScreen(Book) then pushes
    /// nothing because it matches the top. With None, Book, popping reaches None and quits;
    /// Application.Quit does not return at once, so the remaining lines still run.
    /// </summary>
    public void GoToPrevScreen()
	{
		screensStack.Pop();
		if (currentScreen == AppScreen.None)
	    {
		    Application.Quit();
	    }
	    if (currentScreenGo != null)
	    {
			Destroy(currentScreenGo);
	    }
	    ChangeScreen(currentScreen);
    }

    /// <summary>
    /// The top of the stack is the current screen; this throws if the stack is empty.
    /// </summary>
    public AppScreen currentScreen => screensStack.Peek();
    Stack<AppScreen> screensStack;

	/// <summary>
	/// Escape first closes the top panel, then the main menu, and only then goes back one screen.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (Menu.TopPanelVisible)
			{
				Menu.HideTopPanel();
				return;
			}
			if (Menu.MenuVisible)
			{
				Menu.HideMainMenu();
				return;
			}

			GoToPrevScreen();
		}
	}

    GameObject currentScreenGo = null;
    
    /// <summary>
    /// Event on screen orientation change
    /// </summary>
    IEnumerator checkOrientation()
    {
        // Any orientation that is not landscape, including face up or down, counts as portrait at
        // start.
        IsPortrait = Input.deviceOrientation != DeviceOrientation.LandscapeLeft &&
            Input.deviceOrientation != DeviceOrientation.LandscapeRight;
        while (true)
        {
            bool portrait = false;
            switch (Input.deviceOrientation)
            {
                case DeviceOrientation.LandscapeLeft:
                    Screen.orientation = ScreenOrientation.LandscapeLeft;
                    portrait = false;
                    break;
                case DeviceOrientation.LandscapeRight:
                    Screen.orientation = ScreenOrientation.LandscapeRight;
                    portrait = false;
                    break;
                case DeviceOrientation.Portrait:
                    Screen.orientation = ScreenOrientation.Portrait;
                    portrait = true;
                    break;
                case DeviceOrientation.PortraitUpsideDown:
                    Screen.orientation = ScreenOrientation.PortraitUpsideDown;
                    portrait = true;
                    break;
                default:
                    portrait = IsPortrait;
                    yield return null;
                    break;
            }
            if (portrait != IsPortrait)
            {
                Debug.Log($"IsPortrait: {IsPortrait}");
                IsPortrait = portrait;
                OnOrientationChange(Input.deviceOrientation);
                yield return new WaitForSeconds(0.1f); // delay
            }
            yield return null;
        }

    }
}
