using UnityEngine;

public abstract class CommonBehaviour : MonoBehaviour
{
    GameData gameData;
    /// <summary>
    /// Looked up once on first use and cached; FindObjectOfType scans the scene, so the lookup
    /// stays out of per-frame paths.
    /// </summary>
    protected GameData GameData => gameData ?? (gameData = FindObjectOfType<GameData>());

    ScreenManager screenManager;
    public ScreenManager ScreenManager => screenManager ?? (screenManager = FindObjectOfType<ScreenManager>());

    /// <summary>
    /// Throws if no GameData exists yet, as in the loader scene before pagination finishes.
    /// </summary>
    public Settings Settings => GameData.Settings;
}
