/*
 * Runs at startup to turn the localized book XML into paginated book data and hand it to the next
 * scene. Awake removes existing GameData objects and loads saved settings. Start shows the splash,
 * picks the book text for the settings language and starts a coroutine. The coroutine first feeds
 * every text character to the font config. A worker thread then builds the book data and paginates
 * it for four layouts (normal and large font, portrait and landscape) while reporting progress to
 * the splash. When the thread ends, the coroutine puts settings and book on a GameData object that
 * survives the scene load, and loads scene 1.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml;
using System.Diagnostics;
using System.Threading;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Debug = System.Diagnostics.Debug;
using Random = UnityEngine.Random;

public class Loader : MonoBehaviour
{
    [SerializeField]
    private BookConfig bookConfig;

    [SerializeField]
    private FontConfig fontConfig;

    [SerializeField]
    private GameObject splashScreenPrefab;

    [SerializeField]
    private ImagesConfig imagesConfig;


    /// <summary>
    /// Written on the worker thread by ConvertXmlToBookData and CalculateTask; the coroutine reads
    /// it only after the thread sets done.
    /// </summary>
    IBookData book;
    /// <summary>
    /// Null when the splash prefab has no ISplashProgress component, in which case progress updates
    /// are dropped; otherwise it is set from the worker thread.
    /// </summary>
    ISplashProgress _splashProgress;
	/// <summary>
	/// Chosen by GetBookByLocale, which has to run before the coroutine reads it.
	/// </summary>
	TextAsset source;
    private Coroutine calculatingCoroutine;

	public Settings Settings { get; private set; }

	Dictionary<string, ImageConfigItem> ImagesConfigItems => imagesConfig.items;

    Thread thread;

    /// <summary>
    /// Settings are loaded in Awake, and GetBookByLocale must set source before the coroutine
    /// starts, because the coroutine reads source at once.
    /// </summary>
    private void Start()
    {
	    ShowSplash();
		GetBookByLocale();
	    if (calculatingCoroutine != null)
	    {
		    StopCoroutine(calculatingCoroutine);
	    }
		calculatingCoroutine = StartCoroutine(CalculatePagesAndLoadBookScene<BookLiner>());
    }

    /// <summary>
    /// Clears any GameData left alive by DontDestroyOnLoad, so only the one built at the end of
    /// loading reaches the book scene.
    /// </summary>
    void Awake()
    {
	    foreach (var item in FindObjectsOfType<GameData>())
	    {
		    Destroy(item.gameObject);
	    }
	    LoadSettings();
    }

    void ShowSplash()
    {
	    var splashGo = Instantiate(splashScreenPrefab);
	    _splashProgress = splashGo.GetComponent<ISplashProgress>();
    }

    void _setProgressTarget(float v)
    {
	    if (_splashProgress != null)
	    {
		    _splashProgress.Progress = v;
	    }
    }

    void LoadSettings()
	{
		Settings = Settings.SavedSettings;
	}




    /// <summary>
    /// Passes every character of every text node to fontConfig.FeedChar. It also feeds the dash,
    /// space, hyphen and no-break characters even when the text lacks them.
    /// </summary>
    void FeedFontConfig(Stream s)
    {
	    var sw = new Stopwatch();
	    sw.Start();
	    var xmlReader = new XmlTextReader(s);
	    while (xmlReader.Read())
	    {
		    // Only Text nodes count: CDATA, whitespace nodes and attribute values are not fed.
		    if (xmlReader.NodeType == XmlNodeType.Text)
		    {
			    var text = xmlReader.Value;

				for (var i = 0; i < text.Length; i++)
			    {
					fontConfig.FeedChar(text[i]);
				}
		    }
	    }
	    fontConfig.FeedChar(BookData.MDASH);
	    fontConfig.FeedChar(BookData.NDASH);
	    fontConfig.FeedChar(' ');
	    fontConfig.FeedChar('-');
		fontConfig.FeedChar(BookData.NBSP);
		// The same stream is read again by ConvertXmlToBookData; without this rewind, that second
		// reader would start at the end and see nothing.
		s.Seek(0, SeekOrigin.Begin);

	    UnityEngine.Debug.LogFormat("Feed: {0}", sw.ElapsedMilliseconds);
    }




    /// <summary>
    /// Runs on the worker thread, reading the rewound stream after FeedFontConfig and
    /// fontConfig.Initialize have run on the main thread.
    /// </summary>
    void ConvertXmlToBookData(string hash, Stream s)
    {
	    var sw = new Stopwatch();
	    sw.Start();
		var xmlReader = new XmlTextReader(s);
	    book = new BookData(fontConfig, ImagesConfigItems, xmlReader, hash, Settings.Language.ToString());
	    UnityEngine.Debug.LogFormat("xml TO Bookdata time: {0}", sw.ElapsedMilliseconds);
    }


    /// <summary>
    /// An unknown language is first replaced by the system language. Any language other than
    /// Russian or one of the three Chinese values is replaced by English and saved, which the
    /// Russian and Chinese branches do not do.
    /// </summary>
    void GetBookByLocale()
    {
		if (Settings.Language == SystemLanguage.Unknown)
		{
			Settings.Language = Application.systemLanguage;
		}

	    switch (Settings.Language)
	    {
		    case SystemLanguage.Russian:
			    source = bookConfig.bookTextRu;
				break;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
			    source = bookConfig.bookTextCn;
				break;
		    default:
			    Settings.Language = SystemLanguage.English;
			    Settings.Save();
			    source = bookConfig.bookTextEn;
				break;
	    }
    }

	IEnumerator CalculatePagesAndLoadBookScene<TLiner>() where TLiner : IBookLiner, new()
    {
	    bool done = false;
	    // The key is the language name followed by the text's hash code, for example "English" +
	    // "-12345" gives "English-12345".
	    var hash = Settings.Language + source.text.GetHashCode().ToString();
	    var s = new MemoryStream(source.bytes);
	    FeedFontConfig(s);
	    fontConfig.Initialize();


	    // Width is the shorter side and height the longer, so the numbers are in portrait terms
	    // whatever the current orientation. For 1920x1080, if BBook.margin were 0.05, the margin
	    // would be round(1080 × 0.05) = 54 px.
	    var screenWidth = Mathf.Min(Screen.width, Screen.height);
	    var screenHeight = Mathf.Max(Screen.width, Screen.height);
	    var marginPx = Mathf.RoundToInt(Mathf.Min(screenHeight, screenWidth) * BBook.margin);
	    thread = new Thread(() =>
	    {
		    CalculateTask<TLiner>(hash, s, screenWidth, screenHeight, marginPx);
		    // done is a captured local that this thread sets and the loop below polls once per
		    // frame.
		    done = true;
	    });
		thread.Start();

		while (!done)
	    {
		    yield return null;
	    }
	    // Cleared so a later Start does not try to stop a finished coroutine.
	    calculatingCoroutine = null;

		var gameDataGo = new GameObject("GameData", typeof(GameData));
	    var gameData = gameDataGo.GetComponent<GameData>();
	    gameData.Setup(Settings, book);
	    // Kept across the scene load; Awake destroys such objects whenever this loader runs again.
	    DontDestroyOnLoad(gameDataGo);

		SceneManager.LoadSceneAsync(1);
    }

    /// <summary>
    /// Runs on the worker thread. It moves the splash target through 0.5, 0.625, 0.75, 0.875 and 1
    /// as it works, and stores one page list per font size and orientation flag.
    /// </summary>
    private void CalculateTask<TLiner>(string hash, Stream s, int screenWidth, int screenHeight, int marginPx)
	    where TLiner : IBookLiner, new()
    {
	    _setProgressTarget(0.5f);
		ConvertXmlToBookData(hash, s);

	    book.PagesProvider = new PageProvider();
	    // With a 1080x1920 screen and a 54 px margin, portrait is 972x1812. Landscape width is
	    // 1920/2 − 108 = 852 by integer division, and its height equals the portrait width, 972.
	    var portraitWidth = screenWidth - 2 * marginPx;
	    var portraitHeight = screenHeight - 2 * marginPx;
	    var landscapeWidth = (screenHeight / 2) - 2 * marginPx;
	    var landscapeHeight = portraitWidth;
		
	    Stopwatch sw = new Stopwatch();
	    sw.Start();
	    _setProgressTarget(0.5f + 0.5f / 4f);
	    IBookPager<TLiner> pager = new BookPager<TLiner>(book, fontConfig, portraitWidth, portraitHeight, SettingsFontSize.Normal, true);
	    // paginate's result is materialized with ToList and stored under the font size and the
	    // portrait flag.
	    book.PagesProvider.SetPages(SettingsFontSize.Normal, true, pager.paginate().ToList());
	    UnityEngine.Debug.LogFormat("Normal Portrait! {0}, measureTime = {1}", sw.ElapsedMilliseconds, fontConfig.sw.ElapsedMilliseconds);
	    // fontConfig.sw accumulates measuring time across calls, so it is reset after each pass to
	    // make every log show only that pass.
	    fontConfig.sw.Reset();

	    sw.Reset();
	    sw.Start();
	    _setProgressTarget(0.5f + 2 * 0.5f / 4f);
	    pager = new BookPager<TLiner>(book, fontConfig, portraitWidth, portraitHeight, SettingsFontSize.Large, true);
	    book.PagesProvider.SetPages(SettingsFontSize.Large, true, pager.paginate().ToList());
	    UnityEngine.Debug.LogFormat("Large Portrait! {0}, measureTime = {1}", sw.ElapsedMilliseconds, fontConfig.sw.ElapsedMilliseconds);
	    fontConfig.sw.Reset();


	    sw.Reset();
	    sw.Start();
	    _setProgressTarget(0.5f + 3 * 0.5f / 4f);
	    pager = new BookPager<TLiner>(book, fontConfig, landscapeWidth, landscapeHeight, SettingsFontSize.Large, false);
	    book.PagesProvider.SetPages(SettingsFontSize.Large, false, pager.paginate().ToList());
	    UnityEngine.Debug.LogFormat("Large Landscape! {0}, measureTime = {1}", sw.ElapsedMilliseconds, fontConfig.sw.ElapsedMilliseconds);
	    fontConfig.sw.Reset();

	    sw.Reset();
	    sw.Start();
	    _setProgressTarget(1f);
	    pager = new BookPager<TLiner>(book, fontConfig, landscapeWidth, landscapeHeight, SettingsFontSize.Normal, false);
	    book.PagesProvider.SetPages(SettingsFontSize.Normal, false, pager.paginate().ToList());
	    UnityEngine.Debug.LogFormat("Normal Landscape! {0}, measureTime = {1}", sw.ElapsedMilliseconds, fontConfig.sw.ElapsedMilliseconds);
	    fontConfig.sw.Reset();


		sw.Reset();
	    sw.Start();
    }

	
	
}
