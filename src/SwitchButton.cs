/*
 * Two-image toggle that shows its state by opacity: the active image is opaque and the other half
 * transparent. Setting IsOn updates the images at once. Click flips the state before notifying
 * OnSwitch, so the callback reads the new value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwitchButton : MonoBehaviour {
    [SerializeField]
    private Image _imgOn;
    [SerializeField]
    private Image _imgOff;

    public Action OnSwitch;

    private bool _isOn;

    public bool IsOn {
        get { return _isOn; }
        set {
            _isOn = value;
            if (_isOn) SwitchOn();
            else SwitchOff();
        }
    }

    public void Click() {
        IsOn = !IsOn;
        if(OnSwitch!=null) OnSwitch();
    }

    private void SwitchOn() {
        _imgOn.color = new Color(1,1,1, 1f);
        _imgOff.color = new Color(1,1,1, 0.5f);
    }

    private void SwitchOff() {
        _imgOn.color = new Color(1, 1, 1, 0.5f);
        _imgOff.color = new Color(1, 1, 1, 1f);
    }
}
