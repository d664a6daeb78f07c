using System.Collections.Generic;

/// <summary>
/// The pages of the book for each font size and orientation, once they are laid out.
/// </summary>
public interface IPagesProvider {
    bool TryGetPagesIfReady(SettingsFontSize appFontSize, bool isPortrait, ref IList<PageOfText> target);
    bool TryGetPageIfReady(SettingsFontSize appFontSize, bool isPortrait, int num, out PageOfText target);
    void SetPages(SettingsFontSize appFontSize, bool isPortrait, IList<PageOfText> target);
    bool TryGetPageByOffsetIfReady(SettingsFontSize appFontSize, bool isPortrait, int offset, ref int pageNum);
    int GetPagesCount(SettingsFontSize sfs, bool isPortrait);
    bool TryGetPageOffsetByNumIfReady(SettingsFontSize appFontSize, bool isPortrait, int pageNum, ref int offset);
}
