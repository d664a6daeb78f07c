/*
 * Base class that finds scene objects (ScreenManager, GameData, BBook) with FindObjectOfType on
 * first access and caches them. It also exposes settings and the current book's state built from
 * them. Settings is not cached: it prefers GameData, falls back to a Loader, and returns null when
 * neither exists.
 */
using UnityEngine;

public abstract class CommonBehaviour : MonoBehaviour {
    private ScreenManager _screenManager;
    private GameData _gd;
    private BBook _book;
    protected IFontConfig _fc;

    /// <summary>
    /// A failed search leaves the field null, so the scene is searched again on every access until
    /// the object is found.
    /// </summary>
    protected ScreenManager ScreenManager {get { return _screenManager ?? (_screenManager = FindObjectOfType<ScreenManager>()); }}
    protected bool IsPortrait { get { return ScreenManager.IsPortrait; } }

    protected GameData GameData {
        get { return _gd ?? (_gd = FindObjectOfType<GameData>()); }
    }

    protected BBook BBook {
        get { return _book ?? (_book = FindObjectOfType<BBook>()); }
    }

    /// <summary>
    /// Each access may search for GameData and Loader again.
    /// </summary>
    protected Settings Settings {
        get {
            if (GameData != null) {
                return GameData.Settings;
            }
            Loader l = FindObjectOfType<Loader>();
            if (l != null) return l.Settings;
            return null;
        }
    }

    protected string BookName {
        get { return GameData.BookData.name; }
    }

    /// <summary>
    /// The first lookup of a book name adds an entry to the saved state.
    /// </summary>
    protected BookStateItem CurrentBookState {
        get { return BookState.GetItemByName(BookName); }
    }

    protected BookState BookState {
        get { return Settings.BookState; }
    }

    /// <summary>
    /// Cached after the first read, so a later GameData.Setup with other book data does not change
    /// this value.
    /// </summary>
    protected IFontConfig FontConfig {
        get { return _fc ?? (_fc = GameData.BookData.fc); }
    }

    protected SettingsFontSize AppFontSize {
        get { return Settings.FontSize; }
    }

    protected bool AppNightModeEnabled {
        get { return Settings.NightModeEnabled; }
    }
}
