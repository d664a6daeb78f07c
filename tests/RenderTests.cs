/*
 * Checks what PageRenderer draws by handing it a Recorder that stores each text run and image
 * call. Recorder.Render renders one page at Normal size. Unit finds the first run with a given
 * text, and Right adds the run's measured width to its x. Together they let tests compare
 * positions with space widths, page width and image bounds. Books come from Book.Layout, so only
 * the Normal portrait and landscape layouts exist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Records what PageRenderer draws into a page.</summary>
class Recorder : IBookPageRenderer {
    /// <summary>
    /// Each run is stored trimmed, with its style, font size and x, y position.
    /// </summary>
    public readonly List<(string text, FontStyle style, int size, int x, int y)> texts = new List<(string, FontStyle, int, int, int)>();
    public readonly List<(int offsetY, int w, int h, int space)> images = new List<(int, int, int, int)>();

    /// <summary>
    /// Vertical alignment and the final Draw are ignored; only the calls that place content are
    /// recorded.
    /// </summary>
    public void AlignVertical(int filledHeight, int freeSpace, int w, int h, bool verticalAlignCenter, int pageNum, int firstLineHeight) {
    }
    public void RenderText(string str, FontStyle style, int fontSize, int x, int y) => texts.Add((str.Trim(), style, fontSize, x, y));
    public void RenderImage(BookImage bi, int offsetY, int w, int h, int space) => images.Add((offsetY, w, h, space));
    public void Draw() {
    }

    public static Recorder Render(IBookData book, bool portrait, int page) {
        var r = new Recorder();
        new PageRenderer(book).Render(SettingsFontSize.Normal, portrait, r, page);
        return r;
    }

    /// <summary>
    /// Returns the first matching run, so a word drawn twice on a page yields its earliest draw.
    /// </summary>
    public (string text, FontStyle style, int size, int x, int y) Unit(string text) => texts.First(t => t.text == text);

    /// <summary>Where a unit's last glyph ends.</summary>
    public int Right(IBookData book, (string text, FontStyle style, int size, int x, int y) u) {
        // Measures with the Normal book size, which fits body-text runs.
        return u.x + book.fc.Measure(SettingsFontSize.Normal, u.text, BookFontSize.Normal, u.style);
    }
}

public class RenderTests {
    /// <summary>
    /// One sentence ending in a space, repeated to set how far down the page an image falls.
    /// </summary>
    const string Filler = "The valley woke in a slow golden light that reached the river last of all while the town slept on. ";

    [Fact]
    public void WordsAreDrawnInTheFormatTheyWereWrittenIn() {
        // Puts style changes inside a word (Hello<b>world</b>), before punctuation and before a
        // colon.
        var book = Book.Layout("<book name=\"B\"><p><b>Note</b>: the following. Hello<b>world</b> and <i>word</i>, and</p></book>");
        var r = Recorder.Render(book, true, 0);
        Assert.Equal(FontStyle.Bold, r.Unit("Note").style);
        Assert.Equal(FontStyle.Normal, r.Unit(":").style);
        Assert.Equal(FontStyle.Normal, r.Unit("Hello").style);
        Assert.Equal(FontStyle.Bold, r.Unit("world").style);
        Assert.Equal(FontStyle.Italic, r.Unit("word").style);
        Assert.Equal(FontStyle.Normal, r.Unit(",").style);
        // The two parts of one word touch.
        Assert.Equal(r.Right(book, r.Unit("Hello")), r.Unit("world").x);
        // A page that is not laid out yet draws nothing.
        var late = Book.Parse("<book name=\"B\"><p>late</p></book>");
        late.PagesProvider = new PageProvider();
        // This provider was never given pages through SetPages, unlike the ones Layout builds.
        Assert.Empty(Recorder.Render(late, true, 0).texts);
    }

    [Fact]
    public void AStyledWordKeepsItsSpacesAndIsNotJoinedToItsNeighbours() {
        var book = Book.Layout("<book name=\"B\"><p>Every morning sun rose over the <i>eastern</i> hills</p></book>");
        // The '\a' marks sit between the spaces and the italic word, so the spaces keep the
        // surrounding style.
        Assert.Contains("the \aeastern\a hills", book.text);
        var r = Recorder.Render(book, true, 0);
        var space = book.fc.Measure(SettingsFontSize.Normal, ' ', BookFontSize.Normal, FontStyle.Normal);
        // The gap on each side equals one Normal space width, so the marks take no width and the
        // italic word is drawn as its own run.
        Assert.Equal(r.Right(book, r.Unit("the")) + space, r.Unit("eastern").x);
        Assert.Equal(r.Right(book, r.Unit("eastern")) + space, r.Unit("hills").x);
    }

    [Fact]
    public void LinesAfterAHeadingStayInsideThePage() {
        var book = Book.Layout("<book name=\"B\"><h2>Heading</h2><p>" + string.Join(" ", Enumerable.Repeat("ab", 200)) + "</p></book>");
        var r = Recorder.Render(book, false, 0);
        // More than 20 runs means the check covers many body lines and not only the heading.
        Assert.True(r.texts.Count > 20);
        // Every run's right edge must lie within the landscape width of 788.
        Assert.All(r.texts, u => Assert.True(r.Right(book, u) <= Book.LandscapeWidth, u.text + " ends at " + r.Right(book, u)));
    }

    [Fact]
    public void ACaptionedImageKeepsItsReservedHeight() {
        var book = Book.Layout("<book name=\"B\"><p>" + Filler + "</p><img src=\"map\">Map of the north</img><p>" + Filler + Filler + "</p></book>");
        var pages = Book.Pages(book);
        // Finds the page holding the image from the line with a nonzero imageHeight.
        int page = pages.ToList().FindIndex(p => p.lines.Any(l => l.imageHeight > 0));
        var r = Recorder.Render(book, true, page);
        var image = r.images.Single();
        var imageBottom = image.offsetY + image.space + image.h;
        // Only body text below the image's top is checked; the caption words Map, of, the and
        // north are left out.
        var after = r.texts.Where(t => t.y > image.offsetY && t.text != "Map" && t.text != "of" && t.text != "the" && t.text != "north").ToList();
        Assert.NotEmpty(after);
        // Each such run must start at or below offsetY + space + h.
        Assert.All(after, t => Assert.True(t.y >= imageBottom, t.text + " at " + t.y + " is over the image ending at " + imageBottom));
        Assert.True(pages[page].lines.Sum(l => l.height) <= Book.PortraitHeight);
    }
}
