/*
 * Two-state slider whose state lives in the Animator's IsOn parameter instead of a field. Setting
 * IsOn recolours the two labels and moves the animation. Click flips the parameter and then raises
 * OnSlider, so a subscriber can read the new IsOn. Awake must cache the Animator before any other
 * member is used.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BSlider : MonoBehaviour {
    private Animator _animator;
    [SerializeField]
    private Image imgOff;
    [SerializeField]
    private Image imgOn;

    public event Action OnSlider;

    public bool IsOn {
        get {
            return _animator.GetBool("IsOn");
        }
        set {
            if (value) HighlightOn();
            else HighlightOff();
            _animator.SetBool("IsOn", value);
        }
    }

    private void Awake() {
        _animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Acts only for true: it fires OnNow and sets IsOn. For false it leaves the Animator in its
    /// default state and sets nothing.
    /// </summary>
    public void Init(bool status) {
        if (status) {
            _animator.SetTrigger("OnNow");
            _animator.SetBool("IsOn", true);
        }
    }

    public void HighlightOff() {
        imgOff.color = Color.white;
        imgOn.color = new Color(0.26f, 0.25f, 0.25f);
    }

    public void HighlightOn() {
        imgOff.color = new Color(0.26f, 0.25f, 0.25f);
        imgOn.color = Color.white;
    }

    /// <summary>
    /// Flips the Animator bool directly rather than through IsOn, so the highlight colours are not
    /// changed on this path.
    /// </summary>
    public void Click() {
        if (!IsOn) SliderOn();
        else SliderOff();
        if (OnSlider != null) OnSlider();
    }
    
    private void SliderOn() {
        _animator.SetBool("IsOn", true);
    }

    private void SliderOff() {
        _animator.SetBool("IsOn", false);
    }
}
