using System.Collections.Generic;

/// <summary>
/// Splits the book text into lines of a page width; configured after construction.
/// </summary>
public interface IBookLiner {
    void Configure(IBookData book, IFontConfig fc, int pageWidth, int pageHeight, SettingsFontSize sfs, bool isPortrait);
    IEnumerable<LineOfText> GetLines();
}
