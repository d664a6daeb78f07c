/*
 * Settings screen that edits night mode and font size on local copies through two BSlider
 * controls. The copies are written to Settings only in SaveGameSettings; Close discards them. The
 * language read in Awake is kept, so a language change made while the screen is open saves and
 * reloads scene 0 instead of going back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSettingsController : CommonBehaviourWithEvents {
    [SerializeField]
    private BSlider _dayNightSlider;
    [SerializeField]
    private BSlider _fontSizeSlider;

    private bool _nightMode;
    private SettingsFontSize _fontSize;
    private SystemLanguage oldLanguage;

    protected override void HandlerFontSizeChanged() {
    }

    protected override void HandlerNightModeChanged() {
    }

    /// <summary>
    /// Landscape scales the panel by 1.3 in x and y.
    /// </summary>
    protected override void HandlerOrientationChange(DeviceOrientation orientation) {
        transform.localScale = IsPortrait ? Vector3.one : new Vector3(1.3f, 1.3f, 1);
    }

    private void NightModeChange() {
        _nightMode = !_nightMode;
    }

    private void FontSizeChange() {
        _fontSize = _fontSize == SettingsFontSize.Large
                    ? SettingsFontSize.Normal
                    : SettingsFontSize.Large;
    }

    private void Awake() {
        oldLanguage = Settings.Language;
    }

    /// <summary>
    /// Copies the current settings into the local fields and sets the starting slider positions.
    /// Night mode and Large font size each map to slider on.
    /// </summary>
    private void Start() {
        HandlerOrientationChange(DeviceOrientation.Unknown);

        _nightMode = Settings.NightModeEnabled;
        _dayNightSlider.Init(Settings.NightModeEnabled);

        _fontSize = Settings.FontSize;
        _fontSizeSlider.Init(Settings.FontSize == SettingsFontSize.Large);
    }

    /// <summary>
    /// The handlers flip the local copies instead of reading slider state. Each BSlider click
    /// raises OnSlider once, so the copies stay in step with the sliders.
    /// </summary>
    private void OnEnable() {
        _dayNightSlider.OnSlider += NightModeChange;
        _fontSizeSlider.OnSlider += FontSizeChange;
    }

    private void OnDisable() {
        _dayNightSlider.OnSlider -= NightModeChange;
        _fontSizeSlider.OnSlider -= FontSizeChange;
    }

    public void SaveGameSettings() {
        Settings.NightModeEnabled = _nightMode;
        Settings.FontSize = _fontSize;
        // Save runs before the scene reload, so the new language and the two options above are
        // written first.
        if (Settings.Language != oldLanguage) {
            Settings.Save();
            SceneManager.LoadScene(0);
        } else {
            ScreenManager.GoToPrevScreen();
        }
    }

    public void Close() {
        ScreenManager.GoToPrevScreen();
    }

    /// <summary>
    /// Deletes every PlayerPrefs key. The in-memory Settings object is not touched here.
    /// </summary>
    public void ResetPrefs() {
        PlayerPrefs.DeleteAll();
        Debug.Log("ResetPrefs() complete");
    }
}
