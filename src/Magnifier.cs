/*
 * Chooses a zoom icon by screen and theme: plus on the book screen, minus elsewhere, each in a day
 * or night variant. It refreshes only on Start and on night-mode changes, so a screen change alone
 * does not swap the icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class Magnifier : CommonBehaviourWithEvents {
    [SerializeField]
    private Image image;
    [SerializeField]
    private Sprite plus_day;
    [SerializeField]
    private Sprite plus_night;
    [SerializeField]
    private Sprite minus_day;
    [SerializeField]
    private Sprite minus_night;

    protected override void HandlerFontSizeChanged() {
    }

    protected override void HandlerOrientationChange(DeviceOrientation orientation) {
    }

    protected override void HandlerNightModeChanged() {
        if (image == null) return;
        if (ScreenManager.currentScreen == AppScreen.Book) {
            image.sprite = AppNightModeEnabled ? plus_night : plus_day;
        } else {
            image.sprite = AppNightModeEnabled ? minus_night : minus_day;
        }
    }

    private void Start() {
        HandlerNightModeChanged();
    }
}
