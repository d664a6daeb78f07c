using System.Collections.Generic;

/// <summary>
/// A parsed book: the text with its control markers, the marks by position and the pages.
/// </summary>
public interface IBookData {
    string text { get; }
    List<TocEntry> toc { get; }
    string name { get; }
    IDictionary<int, float> spaceMarks { get; }
    IDictionary<int, BlockFormat> formatMarks { get; }
    IDictionary<int, BookImage> imageMarks { get; }
    IFontConfig fc { get; }
    IPagesProvider PagesProvider { get; set; }

    BlockFormat GetFormatForPosition(int pos);
    void GetImageHeight(ImageConfigItem item, int pageWidth, int pageHeight, out int w, out int h, out int space);
}
