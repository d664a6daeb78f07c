/*
 * Maps itemType to a ShopItem, shows the sprite for the settings language from the LocalizedSprite
 * on the same object, and opens the item's link on click.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
using SmartLocalization;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ShopItemCtrl : CommonBehaviour
{
	public ShopItemType itemType;

	ShopItem item;

	Image img;
	LocalizedSprite localizedSprite;

	private void Awake()
	{
		// Both components are looked up in Awake so they exist when Start calls UpdateView.
		img = GetComponent<Image>();
		localizedSprite = GetComponent<LocalizedSprite>();
	}

	private void Start()
	{
		switch (itemType)
		{
			case ShopItemType.IrisAndDeadlyMiasma:
				item = ShopItem.IrisAndDeadlyMiasma;
				break;
			// For any other type, item stays null.
			default:
				Debug.Log("Incorrect shop item type.");
				break;
		}
		UpdateView();
	}

	public void Click()
	{
		Application.OpenURL(item.link);
	}

	/// <summary>
	/// Uses the same language-to-sprite mapping as LocalizedSprite and runs once, at Start.
	/// </summary>
	void UpdateView()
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
		img.sprite = sprite;
	}
}
