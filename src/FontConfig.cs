/*
 * Holds the four book fonts and the configured sizes, and measures text widths from a table built
 * once. Book text is fed in char by char through FeedChar. Initialize then rebuilds the char tree,
 * turns each configured size into a pixel size per settings size using the screen dpi, and stores
 * every font style's advance width for every tree char in the tree's nodes. Measure only looks
 * those widths up, so it returns 0 for chars never fed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;

[CreateAssetMenu(fileName = "New Font config.asset", menuName = "New Font configuration", order = 2)]
public class FontConfig : ScriptableObject, IFontConfig {
    public FontSizeConfig[] fontSizeConfig;
    public Font regular;
    public Font italic;
    public Font bold;
    public Font boldItalic;

    [HideInInspector]
    public bool isInitialized = false;
    /// <summary>
    /// Created only by Initialize, so GetFontSize before it throws.
    /// </summary>
    Dictionary<SettingsFontSize, Dictionary<BookFontSize, int>> fontSizes;

    /// <summary>
    /// Every char from ChineseRangeStart up is counted and measured as this one char, sharing its
    /// widths.
    /// </summary>
    public const char Chinese = '瓦';
    public const int ChineseRangeStart = 0x4E00;

    CharTree tree = new CharTree();
    public Stopwatch sw = new Stopwatch();

    /// <summary>
    /// Example: 20pt gives 0.75 * (20 + 24) = 33, floored.
    /// </summary>
    public int GetLineHeight(int fontPtSize) {
        float lineHeightInPx = 0.75F * (fontPtSize + fontPtSize * 1.2F);
        return Mathf.FloorToInt(lineHeightInPx);
    }

    public int GetFontSize(BookFontSize fs, SettingsFontSize sfs) {
        return fontSizes[sfs][fs];
    }

    public void Initialize() {
        tree.Rebuild();

        UnityEngine.Debug.LogFormat("AllChars: {0}", tree.allChars);

        CharacterInfo charInfo;
        float dpi = Screen.dpi;

        fontSizes = new Dictionary<SettingsFontSize, Dictionary<BookFontSize, int>>();
        foreach (SettingsFontSize sfs in System.Enum.GetValues(typeof(SettingsFontSize))) {
            fontSizes.Add(sfs, new Dictionary<BookFontSize, int>());
            foreach (var fs in fontSizeConfig) {
                // Example: size 12 at 221 dpi gives 12 / 110.5 * 221 = 24 px for Large, and 24 /
                // 1.25 = 19.2, rounded to 19, for other settings sizes.
                var fontSize = sfs == SettingsFontSize.Large ? Mathf.RoundToInt(fs.size / 110.5F * dpi) : Mathf.RoundToInt(fs.size / 110.5F * dpi / 1.25F);
                // Dictionary.Add throws if two config entries share a name.
                fontSizes[sfs].Add(fs.name, fontSize);
            }
        }

        int total = tree.allNodes.Count;
        int step = 10;
        int left = 0;
        // Chars are handled in batches of 10 in the tree's frequency order; 23 chars give slices
        // 0-9, 10-19 and 20-22.
        while (left < total) {
            string s = tree.allChars.Substring(left, left + step > total ? total - left : step);

            foreach (SettingsFontSize sfs in System.Enum.GetValues(typeof(SettingsFontSize))) {
                foreach (var fs in fontSizeConfig) {
                    var fontSize = fontSizes[sfs][fs.name];

                    // Requesting the batch at this size first lets GetCharacterInfo below find
                    // each glyph.
                    regular.RequestCharactersInTexture(s, fontSize);
                    italic.RequestCharactersInTexture(s, fontSize);
                    bold.RequestCharactersInTexture(s, fontSize);
                    boldItalic.RequestCharactersInTexture(s, fontSize);

                    foreach (char ch in s) {
                        // regular
                        regular.GetCharacterInfo(ch, out charInfo, fontSize);
                        tree.SetWidth(ch, sfs, fs.name, FontStyle.Normal, charInfo.advance);

                        // italic
                        italic.GetCharacterInfo(ch, out charInfo, fontSize);
                        tree.SetWidth(ch, sfs, fs.name, FontStyle.Italic, charInfo.advance);

                        // bold
                        bold.GetCharacterInfo(ch, out charInfo, fontSize);
                        tree.SetWidth(ch, sfs, fs.name, FontStyle.Bold, charInfo.advance);

                        // bold italic
                        boldItalic.GetCharacterInfo(ch, out charInfo, fontSize);
                        tree.SetWidth(ch, sfs, fs.name, FontStyle.BoldAndItalic, charInfo.advance);
                    }
                }
            }

            left += step;
        }

        isInitialized = true;
    }

    /// <summary>
    /// sw accumulates time across every Measure call because Start and Stop never reset it.
    /// </summary>
    public int Measure(SettingsFontSize sfs, char c, BookFontSize size, FontStyle fs = FontStyle.Normal) {
        int r = 0;
        sw.Start();
        if (c >= ChineseRangeStart) {
            c = Chinese; // optimize tree
        }
        Node node = tree.Search(c);
        if (node != null) {
            r = node.Measure(sfs, size, fs);
        }
        sw.Stop();

        return r;
    }

    public int Measure(SettingsFontSize sfs, string s, BookFontSize size, FontStyle fs = FontStyle.Normal) {
        sw.Start();
        int r = 0;

        foreach (char c in s) {
            char c2 = c;
            if (c >= ChineseRangeStart) {
                c2 = Chinese; // optimize tree
            }
            Node node = tree.Search(c2);
            if (node != null) {
                r += node.Measure(sfs, size, fs);
            }
        }
        sw.Stop();

        return r;
    }

    public void FeedChar(char c) {
        tree.Add(c);
    }

    /// <summary>
    /// Blocks inside an H1 get Small regardless of the setting.
    /// </summary>
    public SettingsFontSize overridedFontSize(BlockFormat fmt, SettingsFontSize sfs) {
        return fmt.insideH1 ? SettingsFontSize.Small : sfs;
    }
}
