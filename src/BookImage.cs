/// <summary>
/// Pairs an image config entry with the description passed to ScreenManager.ShowImage.
/// </summary>
public struct BookImage {
    public ImageConfigItem config;
    public string description;

    public BookImage(ImageConfigItem config, string description) {
        this.config = config;
        this.description = description;
    }
}
