using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Lays a book out as Loader.CalculateTask does: its text fed to a FontConfig as scene 0's asset
/// holds it, then BookData, BookPager&lt;BookLiner&gt; and a PageProvider.
/// </summary>
static class Book {
    public const int PortraitWidth = 908, PortraitHeight = 1748, LandscapeWidth = 788, LandscapeHeight = 908;

    public static FontConfig Fonts() {
        Screen.dpi = 326;
        var fc = ScriptableObject.CreateInstance<FontConfig>();
        fc.fontSizeConfig = new[] {
            new FontSizeConfig { name = BookFontSize.Normal, size = 14 },
            new FontSizeConfig { name = BookFontSize.Small, size = 11 },
            new FontSizeConfig { name = BookFontSize.H1, size = 24 },
            new FontSizeConfig { name = BookFontSize.H2, size = 20 },
            new FontSizeConfig { name = BookFontSize.H3, size = 17 },
        };
        fc.regular = new Font("regular");
        fc.italic = new Font("italic");
        fc.bold = new Font("bold");
        fc.boldItalic = new Font("boldItalic");
        return fc;
    }

    public static Dictionary<string, ImageConfigItem> Images() {
        return new Dictionary<string, ImageConfigItem> {
            { "map", new ImageConfigItem { source = "map", aspect = 1.5F, magnifier = true, ratio = 0.8F } },
            { "tree", new ImageConfigItem { source = "tree", aspect = 1F, magnifier = false, ratio = 0.5F } },
        };
    }

    public static BookData Parse(string xml, FontConfig fc = null) {
        fc = fc ?? Fonts();
        var bytes = Encoding.UTF8.GetBytes(xml);
        var reader = new XmlTextReader(new MemoryStream(bytes));
        while (reader.Read()) {
            if (reader.NodeType == XmlNodeType.Text) {
                foreach (var c in reader.Value) fc.FeedChar(c);
            }
        }
        foreach (var c in "—– -\u00A0") fc.FeedChar(c);
        fc.Initialize();
        return new BookData(fc, Images(), new XmlTextReader(new MemoryStream(bytes)), "hash", "English");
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
