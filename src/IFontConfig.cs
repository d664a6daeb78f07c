using UnityEngine;

/// <summary>
/// Font sizes, line heights and character widths used to lay out and draw the book.
/// </summary>
public interface IFontConfig {
    int GetLineHeight(int fontPtSize);
    int GetFontSize(BookFontSize fs, SettingsFontSize sfs);
    int Measure(SettingsFontSize sfs, char c, BookFontSize size, FontStyle fs = FontStyle.Normal);
    int Measure(SettingsFontSize sfs, string s, BookFontSize size, FontStyle fs = FontStyle.Normal);
    SettingsFontSize overridedFontSize(BlockFormat fmt, SettingsFontSize sfs);
}
