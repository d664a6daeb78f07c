/*
 * Keeps an on/off flag and passes clicks to one optional callback. Setting IsOn changes nothing on
 * screen at once; the next Update shows _goOn or _goOff to match.
 */
using System;
using UnityEngine;

public class BButton : MonoBehaviour {

    public Action OnClick;

    [SerializeField]
    private GameObject _goOn;
    [SerializeField]
    private GameObject _goOff;

    private bool _status;

    public bool IsOn {
        get { return _status; }
        set { _status = value; }
    }

    public void Click() {
        if (OnClick != null) OnClick();
    }

    private void Update() {
        // The activeInHierarchy checks make the swap run only when the visible object is wrong,
        // not on every frame.
        if (_status && !_goOn.activeInHierarchy) {
            _goOn.SetActive(true);
            _goOff.SetActive(false);
        } else if (!_status && !_goOff.activeInHierarchy) {
            _goOn.SetActive(false);
            _goOff.SetActive(true);
        }
    }
}
