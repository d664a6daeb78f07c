/*
 * Passes the dialog's OK and Cancel clicks to optional callbacks. A click with no callback
 * assigned does nothing.
 */
using System;
using UnityEngine;

public class DialogOkCancel : MonoBehaviour {
    public Action OnOkClick;
    public Action OnCancelClick;
    public void ClickOk() {
        if (OnOkClick != null) OnOkClick();
    }

    public void ClickCancel() {
        if (OnCancelClick != null) OnCancelClick();
    }
}
