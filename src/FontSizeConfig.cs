/// <summary>
/// The configured size of one book font size.
/// </summary>
[System.Serializable]
public class FontSizeConfig {
    public BookFontSize name;
    public float size;
}
