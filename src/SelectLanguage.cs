/*
 * Language picker that passes its four button clicks to optional callbacks set by the caller. It
 * scales itself by 1.3 in landscape, in Start and again on each orientation change. The font-size
 * and night-mode handlers are left empty.
 */
using System;
using UnityEngine;

public class SelectLanguage : CommonBehaviourWithEvents {
    public Action OnRuClick;
    public Action OnEnClick;
    public Action OnCnClick;
    public Action OnCancelClick;

    protected override void HandlerFontSizeChanged() {
    }

    protected override void HandlerNightModeChanged() {
    }

    protected override void HandlerOrientationChange(DeviceOrientation orientation) {
        transform.localScale = IsPortrait ? Vector3.one : new Vector3(1.3f, 1.3f, 1);
    }

    private void Start() {
        HandlerOrientationChange(DeviceOrientation.Unknown);
    }

    public void ClickRu() {
        if (OnRuClick != null) OnRuClick();
    }

    public void ClickEn() {
        if (OnEnClick != null) OnEnClick();
    }

    public void ClickCn() {
        if (OnCnClick != null) OnCnClick();
    }

    public void ClickCancel() {
        if (OnCancelClick != null) OnCancelClick();
    }

}
