/*
 * Holds the Settings and book data given to Setup. It saves settings when the app quits or is
 * paused and reloads them on resume. Setup must run before these hooks fire, since they use
 * Settings directly.
 */
using UnityEngine;

public class GameData : MonoBehaviour {
    public Settings Settings { get; private set; }
    public IBookData BookData { get; private set; }   

    public void Setup(Settings settings, IBookData bookData) {
        Settings = settings;
        BookData = bookData;
    }
    
    private void OnApplicationQuit() {
        SaveState();
    }

    public void SaveState() {
        Settings.Save();
    }

    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            SaveState();
        } else Settings.Reload();
    }
}
