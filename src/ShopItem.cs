/// <summary>
/// Holds the link that ShopItemCtrl opens on click; IrisAndDeadlyMiasma is the single predefined
/// shared instance.
/// </summary>
public class ShopItem
{
	public ShopItem(string link)
	{
		this.link = link;
	}

	public string link;

    public static ShopItem
        IrisAndDeadlyMiasma = new ShopItem("https://redirect.appmetrica.yandex.com/serve/TRACKER_ID");
        
}
