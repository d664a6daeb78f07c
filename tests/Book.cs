using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Lays a book out as Loader.CalculateTask does: its text fed to scene 0's FontConfig, then
/// BookData, BookPager&lt;BookLiner&gt; and a PageProvider.
/// </summary>
static class Book {
    public const int PortraitWidth = 908, PortraitHeight = 1748, LandscapeWidth = 788, LandscapeHeight = 908;

    public static BookData Parse(string xml) {
        Screen.dpi = 326;
        var fc = Scenes.Fonts();
        var bytes = Encoding.UTF8.GetBytes(xml);
        var reader = new XmlTextReader(new MemoryStream(bytes));
        while (reader.Read()) {
            if (reader.NodeType == XmlNodeType.Text) {
                foreach (var c in reader.Value) fc.FeedChar(c);
            }
        }
        foreach (var c in "—– -\u00A0") fc.FeedChar(c);
        fc.Initialize();
        return new BookData(fc, Scenes.Images().items, new XmlTextReader(new MemoryStream(bytes)), "hash", "English");
    }

    /// <summary>Parses and lays out the portrait and landscape pages at one size.</summary>
    public static BookData Layout(string xml, SettingsFontSize sfs = SettingsFontSize.Normal) {
        var book = Parse(xml);
        book.PagesProvider = new PageProvider();
        var fc = (FontConfig)book.fc;
        book.PagesProvider.SetPages(sfs, true, new BookPager<BookLiner>(book, fc, PortraitWidth, PortraitHeight, sfs, true).paginate().ToList());
        book.PagesProvider.SetPages(sfs, false, new BookPager<BookLiner>(book, fc, LandscapeWidth, LandscapeHeight, sfs, false).paginate().ToList());
        return book;
    }

    public static IList<PageOfText> Pages(IBookData book, bool portrait = true, SettingsFontSize sfs = SettingsFontSize.Normal) {
        IList<PageOfText> pages = null;
        book.PagesProvider.TryGetPagesIfReady(sfs, portrait, ref pages);
        return pages;
    }

    /// <summary>The text of a line without its control markers.</summary>
    public static string Text(IBookData book, LineOfText line) {
        var s = book.text.Substring(line.start, line.length);
        return new string(s.Where(c => c >= ' ').ToArray()).Trim();
    }
}
