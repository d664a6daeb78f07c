/*
 * When clicked, passes this image's sprite and description to ScreenManager.ShowImage, if
 * magnifier is enabled.
 */
using UnityEngine.UI;

public class BBookImage : CommonBehaviour {
    public BookImage bookImage;
    public UnityEngine.GameObject magnifier;

    public void clicked() {
        if (bookImage.config.magnifier) {
            ScreenManager.ShowImage(GetComponent<Image>().sprite, bookImage.description);
        }
    }
}
