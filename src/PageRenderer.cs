/*
 * Draws one laid-out page through an IBookPageRenderer. Render fetches the page from the book's
 * PagesProvider and walks its lines top to bottom, carrying the active format from line to line.
 * lineToUnits cuts each line into runs at spaces, format marks and CJK characters, and measures
 * them with the same font config BookLiner uses. AlignUnits then shifts the runs for center, right
 * or justified alignment before they go to the renderer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PageRenderer
{
    private SettingsFontSize sfs;
    private IBookData bookData;
    private PageOfText page;
    private int filledHeight;
    private int freeSpace;
            
    public PageRenderer(IBookData bookData)
    {
        this.bookData = bookData;
    }

    /// <summary>
    /// Draws every line of the page in order, then hands the filled and free heights to the
    /// renderer for vertical alignment. A page that is not laid out yet draws nothing.
    /// </summary>
    public void Render(SettingsFontSize sfs, bool isPortrait, IBookPageRenderer renderer, int pageNum)
    {
        this.sfs = sfs;
        if (!bookData.PagesProvider.TryGetPageIfReady(sfs, isPortrait, pageNum, out page))
        {
            UnityEngine.Debug.LogFormat("cant get page");
            return;
        }
                        
        // Format marks inside a line change currentFormat through the ref parameter, so each line
        // starts in the format the previous one ended with.
        BlockFormat currentFormat = bookData.GetFormatForPosition(page.start);
        int offsetY = 0;
        for (int l = 0; l < page.lines.Count; l++)
        {
            LineOfText line = page.lines[l];
            lineToUnits(l, renderer, offsetY, ref currentFormat);
            offsetY += line.height;
        }
        filledHeight = offsetY;
        freeSpace = page.height - offsetY;

        // The first line's height is passed to AlignVertical along with the filled and free
        // heights.
        var align = page.lines[0].height;
        renderer.AlignVertical(filledHeight, freeSpace, page.width, page.height, page.verticalAlignCenter, page.num, align);

        renderer.Draw();
    }
    
    /// <summary>
    /// Builds and draws the units of line i at vertical offset offsetY. xo is the pen position,
    /// advanced by each unit, space and tab as BookLiner charged them, and wordIndex counts the
    /// word gaps passed so far.
    /// </summary>
    void lineToUnits(int i, IBookPageRenderer renderer, int offsetY, ref BlockFormat fmt) {

        LineOfText line = page.lines [i];
        int xo = 0;
        int spaceSize = bookData.fc.Measure(bookData.fc.overridedFontSize(fmt, sfs), ' ', fmt.size, fmt.style);
	        
        List<LineUnit> lineUnits = new List<LineUnit>();

	        
        // Trailing spaces are dropped, a hyphen is added to a hyphenated line that does not
        // already end in one, and one space is appended so the space branch flushes the last word.
        var rawText = bookData.text.Substring(line.start, line.length).TrimEnd(' ');
        if (line.hyphenated && rawText[rawText.Length-1] != '-') rawText += "-";
        rawText += ' ';
        int wordIndex = 0;
        char thisChar;
        
        var sb = new StringBuilder(100);
        
        for (int charPos = 0; charPos < rawText.Length; charPos++) {

            // Global positions are looked up only for images and format marks; the appended space
            // and hyphen never reach those branches.
            var charGlobalPos = line.start + charPos;
            thisChar = rawText [charPos];


            if (thisChar == '\v') {

                var imageData = bookData.imageMarks[charGlobalPos];
                int width, height, usedH;
                bookData.GetImageHeight(imageData.config, page.width, page.height, 
                    out width, out height, out usedH);

                // The image is centered in its used height, except on a page's first line, where
                // PageOfText has already removed the top margin.
                int align = (usedH - height) / 2;
                if(i == 0 && line.imageHeight != 0)
                {
                    align = 0;
                }

                renderer.RenderImage(imageData, offsetY, width, height, align);
            }
            else if (thisChar == '\t') {
                xo += 5 * bookData.fc.Measure(sfs, ' ', BookFontSize.Normal, FontStyle.Normal);
            }
            else if(thisChar == '\a') {
                // The text collected before the mark is emitted and measured in its own format,
                // then the format and its space width change, as in BookLiner.ChangeFormat.
                if (sb.Length > 0) {
                    lineUnits.Add(new LineUnit(wordIndex, xo, fmt, sb.ToString()));
                    xo += bookData.fc.Measure(bookData.fc.overridedFontSize(fmt, sfs), sb.ToString(), fmt.size, fmt.style);
                    sb.Length = 0;
                }
                fmt = bookData.formatMarks[charGlobalPos];
                spaceSize = bookData.fc.Measure(bookData.fc.overridedFontSize(fmt, sfs), ' ', fmt.size, fmt.style);
            }
            else if (thisChar == ' ') {
                if (sb.Length > 0) {
                    lineUnits.Add(new LineUnit(wordIndex, xo, fmt, sb.ToString()));
                    xo += bookData.fc.Measure(bookData.fc.overridedFontSize(fmt, sfs), sb.ToString(), fmt.size, fmt.style);
                    sb.Length = 0;
                }
                // Every space advances the pen and counts as a word gap, as BookLiner charges it.
                xo += spaceSize;
                wordIndex++;
            }
            else if (thisChar >= FontConfig.ChineseRangeStart)
            {
                if (sb.Length > 0)
                {
                    lineUnits.Add(new LineUnit(wordIndex, xo, fmt, sb.ToString()));
                    // A word followed directly by a CJK character gets one space gap, matching the
                    // space ProcessSpace charges when it closes such a word.
                    xo += (bookData.fc.Measure(bookData.fc.overridedFontSize(fmt, sfs), sb.ToString(), fmt.size, fmt.style) + spaceSize);
                    sb.Length = 0;
                    wordIndex++;
                }
                
                // Each CJK character is its own unit with its own word index, so justification
                // spreads extra width between CJK characters as well.
                lineUnits.Add(new LineUnit(wordIndex, xo, fmt, thisChar.ToString()));
                xo += bookData.fc.Measure(bookData.fc.overridedFontSize(fmt, sfs), thisChar, fmt.size, fmt.style);
                sb.Length = 0;
                wordIndex++;
            }
            else {
                // Everything else, including the appended hyphen, joins the current word.
                sb.Append(thisChar);
            }
        }

        // Clamped at zero so an overfull line is never shifted left.
        int remainingSpace = page.width - xo;

        if (remainingSpace < 0) {
            remainingSpace = 0;
        }

        // Alignment comes from the format in effect at the end of the line.
        if (fmt.alignment != BookLineAlignment.Left) {
            AlignUnits(lineUnits, fmt.alignment, line.breakParagraph, remainingSpace, offsetY);
        }

        // Each unit is drawn at the font size of its own format.
        foreach (LineUnit u in lineUnits) {
            var fs = bookData.fc.GetFontSize(u.fmt.size, bookData.fc.overridedFontSize(u.fmt, sfs));
            renderer.RenderText(u.txt, u.fmt.style, fs, u.offset, offsetY);
        }
    }



    /// <summary>
    /// Moves units right by the line's leftover width: all of it for right alignment, half rounded
    /// down for center. Justified lines spread it over the word gaps in proportion to each unit's
    /// wordIndex: 30 spare with a last wordIndex of 3 shifts units with indexes 0, 1, 2 and 3 by 0,
    /// 10, 20 and 30. A paragraph's last line, or a line with no gaps, is left as laid out.
    /// </summary>
    void AlignUnits(IList<LineUnit> lineUnits, BookLineAlignment alignment, bool breakParagraph, int remainingSpace, int offsetY)
    {
        
        if (lineUnits.Count <= 0) return;
        
        if (alignment == BookLineAlignment.Center) {
            for (int i = 0; i < lineUnits.Count; i++) {
                LineUnit u = lineUnits [i];
                u.offset += remainingSpace / 2;
            }
        }
        else if (alignment == BookLineAlignment.Right) {
            for (int i = 0; i < lineUnits.Count; i++) {
                LineUnit u = lineUnits [i];
                u.offset += remainingSpace;
            }
        }
        else if (alignment == BookLineAlignment.Justified) {
            if (!breakParagraph) {
                var spaces = lineUnits [lineUnits.Count - 1].wordIndex;
                if (spaces > 0) {
                    float d = (float)remainingSpace / spaces;
                    for (var i = 0; i < lineUnits.Count; i++) {
                        LineUnit u = lineUnits [i];
                        u.offset += Mathf.RoundToInt (u.wordIndex * d);
                    }
                }
            }
        }
    }
}
