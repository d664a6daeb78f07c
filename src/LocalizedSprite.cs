/*
 * Sets the Image on the same object to the Russian, Chinese or English sprite by the settings
 * language; any other language gets the English one. ShopItemCtrl and SplashScreen read the three
 * sprite fields directly.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class LocalizedSprite : CommonBehaviour
{
    public Sprite enSprite;
    public Sprite ruSprite;
    public Sprite cnSprite;

    private Image imageObject;

    /// <summary>
    /// Fetched in Awake so the Image exists before Start applies the sprite.
    /// </summary>
    private void Awake()
    {
        imageObject = GetComponent<Image>();
    }

    // Use this for initialization
    void Start()
    {
        OnChangeLanguage();
    }

    void OnChangeLanguage()
    {
	    switch (Settings.Language)
	    {
		    case SystemLanguage.Russian:
			    imageObject.sprite = ruSprite;
			    break;
		    case SystemLanguage.Chinese:
		    case SystemLanguage.ChineseSimplified:
		    case SystemLanguage.ChineseTraditional:
			    imageObject.sprite = cnSprite;
			    break;
		    default:
			    imageObject.sprite = enSprite;
			    break;
	    }
    }
}
