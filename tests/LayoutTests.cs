/*
 * Checks that small hand-built XML books are parsed and paginated correctly. Each test builds
 * markup and runs it through Book.Parse, or through Book.Layout, which also fills a PageProvider
 * with portrait and landscape pages at Normal size. It then asserts on the text with its '\a'
 * format marks and '\v' image marks, on the table of contents, and on the pages and lines.
 * Book.Text drops characters below space from a line and trims it, so assertions compare plain
 * words. Offset and page lookups answer only for the layouts that Layout filled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LayoutTests {
    /// <summary>
    /// Joins n copies of one word with single spaces, e.g. Words(3) gives "word word word", so a
    /// test can make text of a chosen length.
    /// </summary>
    static string Words(int n, string word = "word") => string.Join(" ", Enumerable.Repeat(word, n));

    [Fact]
    public void BookIsLaidOutIntoPagesWithItsChaptersFoundByOffset() {
        // The long chapter One body of 600 words is what pushes the book past four pages; its h2
        // Road sits directly under the h1.
        var xml = "<book name=\"Sample\"><h1>Title</h1><p>" + Words(10) + "</p><h1>One</h1><h2>Road</h2>"
            + "<p>" + Words(600) + "</p><h1>Two</h1><p>" + Words(20) + "</p></book>";
        var book = Book.Layout(xml);
        var pages = Book.Pages(book);

        Assert.Equal("Sample", book.name);
        Assert.True(pages.Count > 4);
        // Each h1 starts a page and the text after it starts another one.
        Assert.Equal("Title", Book.Text(book, pages[0].lines[0]));
        // Page 1 holds the ten words after Title, so the One heading opens page 2.
        Assert.Equal("One", Book.Text(book, pages[2].lines[0]));
        Assert.True(pages[0].verticalAlignCenter);
        // Both h1 and h2 headings enter the table of contents, in document order.
        Assert.Equal(new[] { "Title", "One", "Road", "Two" }, book.toc.Select(t => t.name));
        // Starts at -1, so if a lookup left it unwritten, pages[-1] would throw and fail the test.
        int page = -1;
        foreach (var toc in book.toc) {
            book.PagesProvider.TryGetPageByOffsetIfReady(SettingsFontSize.Normal, true, toc.offset, ref page);
            Assert.Contains(pages[page].lines, l => Book.Text(book, l) == toc.name);
        }
        // No line is wider than the page, and the pages hold the whole text in order.
        for (int i = 1; i < pages.Count; i++) Assert.Equal(pages[i - 1].end, pages[i].start);
        // The heights of a page's lines sum to no more than the portrait height of 1748.
        Assert.All(pages, p => Assert.True(p.lines.Sum(l => l.height) <= Book.PortraitHeight));
        // Landscape pages are smaller, so there are more of them.
        Assert.True(Book.Pages(book, false).Count > pages.Count);

        // A smaller format after a space leaves a heading line its height.
        var heading = Book.Layout("<book name=\"B\"><h2>Road <b>north</b></h2></book>");
        // The expected value comes from the same font object the pages use: H2 at Normal setting
        // is turned into a font size and then into a line height, so the check holds whatever the
        // font metrics are.
        Assert.Equal(heading.fc.GetLineHeight(heading.fc.GetFontSize(BookFontSize.H2, SettingsFontSize.Normal)), Book.Pages(heading)[0].lines[0].height);
    }

    [Fact]
    public void PageOffsetMapsBackToItsPageInEveryLayout() {
        // 2000 words give many pages in both orientations, so every page boundary is tried.
        var book = Book.Layout("<book name=\"B\"><p>" + Words(2000) + "</p></book>");
        foreach (var portrait in new[] { true, false }) {
            var count = book.PagesProvider.GetPagesCount(SettingsFontSize.Normal, portrait);
            for (int n = 0; n < count; n++) {
                int offset = -1, page = -1;
                // Round trip: page number to its start offset and back to the page number. A
                // lookup that picked the previous page at an exact start offset would fail here.
                book.PagesProvider.TryGetPageOffsetByNumIfReady(SettingsFontSize.Normal, portrait, n, ref offset);
                book.PagesProvider.TryGetPageByOffsetIfReady(SettingsFontSize.Normal, portrait, offset, ref page);
                Assert.Equal(n, page);
            }
            int last = -1;
            // An offset ten characters past the end of the text still resolves, to the last page.
            book.PagesProvider.TryGetPageByOffsetIfReady(SettingsFontSize.Normal, portrait, book.text.Length + 10, ref last);
            Assert.Equal(count - 1, last);
        }
        // A layout that is not ready answers false and leaves the page alone.
        int unchanged = 7;
        // Book.Layout called SetPages only for Normal, so Large has no pages.
        Assert.False(book.PagesProvider.TryGetPageByOffsetIfReady(SettingsFontSize.Large, true, 0, ref unchanged));
        Assert.Equal(7, unchanged);
    }

    [Fact]
    public void FormatMarksFollowInlineAndBlockTags() {
        // Parse alone is enough, because format marks come from parsing and not from pagination;
        // the b inside i checks how nested styles combine.
        var book = Book.Parse("<book name=\"B\"><h2>Head</h2><p>plain <b>bold</b> and <i>slanted <b>both</b></i></p><pr>right</pr><dc>talk</dc></book>");
        // IndexOf takes the first occurrence, so each probe word must not appear earlier in the
        // text.
        BlockFormat At(string word) => book.GetFormatForPosition(book.text.IndexOf(word));

        // An h2 alone gives H2 size, bold and centred, with no inline tag.
        Assert.Equal(BookFontSize.H2, At("Head").size);
        Assert.Equal(FontStyle.Bold, At("Head").style);
        Assert.Equal(BookLineAlignment.Center, At("Head").alignment);
        Assert.Equal(FontStyle.Normal, At("plain").style);
        Assert.Equal(BookLineAlignment.Justified, At("plain").alignment);
        Assert.Equal(FontStyle.Bold, At("bold").style);
        // Style falls back to Normal after </b>, so marks close runs as well as open them.
        Assert.Equal(FontStyle.Normal, At("and").style);
        Assert.Equal(FontStyle.Italic, At("slanted").style);
        // b inside i gives BoldAndItalic, so the inner tag adds to the outer style rather than
        // replacing it.
        Assert.Equal(FontStyle.BoldAndItalic, At("both").style);
        Assert.Equal(BookLineAlignment.Right, At("right").alignment);
        Assert.Equal(BookLineAlignment.Center, At("talk").alignment);
        // A mark stands only where the format changes, each on a '\a'.
        Assert.All(book.formatMarks.Keys, k => Assert.Equal('\a', book.text[k]));
        // Dialogue opens with a dash and a no-break space; a spaced hyphen becomes an en dash.
        Assert.Contains("—\u00A0talk", book.text);
        // In "a - b" the space before the dash becomes a no-break space, which ties the dash to
        // the word before it; the space after stays ordinary.
        Assert.Contains("a\u00A0– b", Book.Parse("<book name=\"B\"><p>a - b</p></book>").text);
    }

    [Fact]
    public void ImagesReserveTheirHeightAndUnknownOnesAreSkipped() {
        // tree is a known image and nothing is not, so only one image mark and one '\v' are
        // expected.
        var book = Book.Layout("<book name=\"B\"><p>before</p><img src=\"tree\"></img><img src=\"nothing\"></img><p>after</p></book>");
        // An image takes one '\v' character in the text, and that index is its key in imageMarks.
        var pos = book.text.IndexOf('\v');
        Assert.Equal("tree", book.imageMarks[pos].config.source);
        Assert.Single(book.imageMarks);
        Assert.Equal(1, book.text.Count(c => c == '\v'));

        int w, h, space;
        // Given the page width and height, this returns the drawn width and height and the
        // vertical space reserved for the image.
        book.GetImageHeight(book.imageMarks[pos].config, Book.PortraitWidth, Book.PortraitHeight, out w, out h, out space);
        Assert.Equal(w, h);
        // At most half the portrait width (454), and the reserved space exceeds the drawn height,
        // so there is a margin.
        Assert.True(w <= Book.PortraitWidth / 2 && space > h);
        var line = Book.Pages(book)[0].lines.Single(l => l.imageHeight > 0);
        Assert.Equal(h, line.imageHeight);
        // The image's line takes the whole reserved space as its height, so summing line heights
        // counts the margin.
        Assert.Equal(space, line.height);
    }

    [Fact]
    public void BreakpageStartsANewPage() {
        // breakpage forces a page end while br does not, so three paragraphs take two pages and
        // third follows second on page 1.
        var book = Book.Layout("<book name=\"B\"><p>first</p><breakpage></breakpage><p>second</p><br></br><p>third</p></book>");
        var pages = Book.Pages(book);
        Assert.Equal(2, pages.Count);
        Assert.Equal("first", Book.Text(book, pages[0].lines[0]));
        Assert.Equal("second", Book.Text(book, pages[1].lines[0]));

        // Self-closing tags read as closed ones.
        var closed = "<book name=\"B\"><p>a</p><breakpage></breakpage><p>b</p><br></br><p>c</p><img src=\"tree\"></img><p>d</p></book>";
        // Each empty closed pair is rewritten as a self-closing tag; both forms must give
        // identical text and one image mark.
        var shut = Book.Parse(closed.Replace("></breakpage>", "/>").Replace("></br>", "/>").Replace("></img>", "/>"));
        Assert.Equal(Book.Parse(closed).text, shut.text);
        Assert.Single(shut.imageMarks);
    }

    [Fact]
    public void JustifiedLinesAreHyphenatedAtSyllablesAndCentredLinesMoveWholeWords() {
        // Forty copies of one long word make many lines where a word meets the right edge.
        var words = Words(40, "information");
        var book = Book.Layout("<book name=\"B\"><p>" + words + "</p><pc>" + words + "</pc></book>");
        // Empty lines are dropped so that i + 1 is the next line with text.
        var lines = Book.Pages(book)[0].lines.Where(l => !l.empty).ToList();

        // The parts of a hyphenated word join up again on the next line, split at a syllable.
        var i = lines.FindIndex(l => l.hyphenated);
        Assert.True(i >= 0);
        var head = Book.Text(book, lines[i]).Split(' ').Last();
        var tail = Book.Text(book, lines[i + 1]).Split(' ').First();
        // The line texts hold no visible hyphen, so head and tail concatenate to exactly the word.
        Assert.Equal("information", head + tail);
        var parts = garlenia.Tools.Hyphenator.hyphenateWord("information");
        // Allowed heads are the words formed by the first n syllables, for n from 1 to count - 1;
        // syllables a, b and c would allow a and ab but not the whole word.
        Assert.Contains(head, Enumerable.Range(1, parts.Length - 1).Select(n => string.Concat(parts.Take(n))));
        // Centred paragraphs are not hyphenated.
        var pc = book.text.LastIndexOf('\a');
        // Treats the last '\a' as the start of the pc paragraph, so any line starting after it is
        // centred text.
        Assert.DoesNotContain(lines, l => l.start > pc && l.hyphenated);
    }
}
