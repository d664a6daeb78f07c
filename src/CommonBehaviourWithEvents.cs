/*
 * Base for components that react to orientation, font-size and night-mode changes. OnEnable
 * subscribes the three overridable handlers and OnDisable removes them. The defaults do nothing,
 * so subclasses override only what they need.
 */
using UnityEngine;

public class CommonBehaviourWithEvents : CommonBehaviour {
    protected virtual void HandlerFontSizeChanged() {
    }

    protected virtual void HandlerNightModeChanged() {
    }

    protected virtual void HandlerOrientationChange(DeviceOrientation orientation) {
    }

    private void OnEnable() {
        ScreenManager.OnOrientationChange += HandlerOrientationChange;
        Settings.OnFontSizeModeChanged += HandlerFontSizeChanged;
        Settings.OnNightModeChanged += HandlerNightModeChanged;
    }

    private void OnDisable() {
        ScreenManager.OnOrientationChange -= HandlerOrientationChange;
        // Settings is checked because the property returns null when neither GameData nor a Loader
        // is found.
        if (Settings != null) {
            Settings.OnFontSizeModeChanged -= HandlerFontSizeChanged;
            Settings.OnNightModeChanged -= HandlerNightModeChanged;
        }
    }
}
