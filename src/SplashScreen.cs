/*
 * Loading splash that sets the localization language and splash sprite from settings, and draws a
 * fill bar that eases toward Progress. Loader sets Progress from its worker thread, and Update
 * reads it on the main thread each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class SplashScreen : CommonBehaviour, ISplashProgress
{
    [SerializeField]
    Image splashImage;
    [SerializeField]
    LocalizedSprite localizedSprite;
    [SerializeField]
    Image _fill;

    float _progress = 0f;

    float _currentProgress = 0f;

    float _prevProgress = 0f;

    public float Progress
    {
        get
        {
            return _progress;
        }
        // Because _prevProgress has just been set to _progress, the min gives the old target, so
        // the bar snaps to it. For targets 0.5 then 0.625, the second set jumps the bar to 0.5,
        // and it then eases toward 0.625.
        set
        {
            _prevProgress = _progress;
            _currentProgress = Mathf.Min(_progress, _prevProgress);
            _progress = value;
        }
    }

    void Start()
    {
		switch (Settings.Language)
		{
			case SystemLanguage.Russian:
				SmartLocalization.LanguageManager.Instance.ChangeLanguage("ru");
				break;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
				SmartLocalization.LanguageManager.Instance.ChangeLanguage("zh-CN");
				break;
			default:
				SmartLocalization.LanguageManager.Instance.ChangeLanguage("en");
				break;
        }
        UpdateSplashImage();
    }

    private void Update()
    {
        // Each frame covers a deltaTime fraction of the remaining gap. From 0.5 toward 0.625 with
        // deltaTime 0.016, that is about +0.002, so the bar approaches the target without reaching
        // it exactly.
        _currentProgress = Mathf.Lerp(_currentProgress, _progress, Time.deltaTime);
        _fill.fillAmount = _currentProgress;
    }

    void UpdateSplashImage()
    {
        Sprite sprite;
        switch (Settings.Language)
        {
	        case SystemLanguage.Russian:
                sprite = localizedSprite.ruSprite;
                break;
	        case SystemLanguage.Chinese:
	        case SystemLanguage.ChineseSimplified:
	        case SystemLanguage.ChineseTraditional:
                sprite = localizedSprite.cnSprite;
                break;
            default:
                sprite = localizedSprite.enSprite;
                break;
        }
        splashImage.sprite = sprite;
    }
}
