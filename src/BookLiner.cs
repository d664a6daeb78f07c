/*
 * Breaks the book text into lines fitted to the page width and yields them lazily as LineOfText
 * records while the text is scanned. GetLines walks the text one character at a time. It adds
 * letter widths to the pending word in unit and hands control characters, spaces, newlines and CJK
 * characters to helpers, which share the mutable fields for the current line, its free width and
 * the active format. When a word does not fit, ProcessSpace or ProcessNewLine splits it with
 * TryHyphenate (justified text only) or moves it whole to a new line. Configure or the full
 * constructor must supply the book, fonts and page size before GetLines runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using garlenia.Tools;

public class BookLiner: IBookLiner
{
    
    protected IBookData book;
    protected int pageWidth;
    protected int pageHeight;
    protected SettingsFontSize sfs;
    protected bool isPortrait;
    /// <summary>
    /// Both sets are filled once by the static constructor and read by ProcessChineseRange:
    /// characters in the first are kept off a line start, characters in the second off a line end.
    /// </summary>
    private static HashSet<char> chineseNotPermittedAtLineStart = new HashSet<char>();
    private static HashSet<char> chineseNotPermittedAtLineEnd = new HashSet<char>();
    protected IFontConfig fc;
    
    private BlockFormat fmt;
    private int fmtLineHeight;

    /// <summary>
    /// currentLine is the line being built; the wrapping helpers build nextLine before yielding the
    /// current one, and nextLine then becomes currentLine.
    /// </summary>
    private LineOfText currentLine;
    private LineOfText nextLine = new LineOfText(0, 0, false, 0);

    private int spaceSize;
    private int dashSize;

    /// <summary>
    /// Unit is a struct held in a field, so unit.Reset and unit.pixelSize += change this field in
    /// place; it holds the start and measured width of the word still being read.
    /// </summary>
    private Unit unit;
    private int indentSize;
    private int currentCharPos;
    /// <summary>
    /// Width still free on currentLine; a word's width and its following space are charged only
    /// once the word is complete.
    /// </summary>
    int currentLineFreeSpace;
    char currentChar;

    /// <summary>
    /// Each character of the two literals becomes one set entry, and a character repeated in a
    /// literal is stored once.
    /// </summary>
    static BookLiner() {
        
        
        const string s_pl = "!%),.:;?]}¢°·’\"†‡›℃∶、。〃〆〕〗〞﹚﹜！＂％＇），．：；？！］｝～";
        for (int i = 0; i < s_pl.Length; i++) {
            chineseNotPermittedAtLineStart.Add(s_pl[i]);
        }

        const string s_pr = "$(£¥·‘\"〈《「『【〔〖〝﹙﹛＄（．［｛￡￥";
        for (int i = 0; i < s_pr.Length; i++) {
            chineseNotPermittedAtLineEnd.Add(s_pr[i]);
        }
    }
    /// <summary>
    /// Leaves every field unset; BookPager creates liners this way and calls Configure before
    /// GetLines.
    /// </summary>
    public BookLiner()
    {
    }
    
    public BookLiner(IBookData book, IFontConfig fc, int pageWidth, int pageHeight, SettingsFontSize sfs, bool isPortrait)
    {
        this.book = book;
        this.pageWidth = pageWidth;
        this.pageHeight = pageHeight;
        this.sfs = sfs;
        this.isPortrait = isPortrait;
        this.fc = fc;
    }

    /// <summary>
    /// Rebinds the liner to a book and layout; the per-run state is rebuilt later by GetLines
    /// through SetupLiner.
    /// </summary>
    public void Configure(IBookData book, IFontConfig fc, int pageWidth, int pageHeight, SettingsFontSize sfs, bool isPortrait)
    {
        this.book = book;
        this.fc = fc;
        this.pageWidth = pageWidth;
        this.pageHeight = pageHeight;
        this.sfs = sfs;
        this.isPortrait = isPortrait;
    }

    /// <summary>
    /// A word fits when its width is at most the free width, so a word of width 40 fits exactly in
    /// 40 free units.
    /// </summary>
    bool hasSpaceForUnit
    {
        get { return currentLineFreeSpace >= unit.pixelSize; }
    }

    /// <summary>
    /// Handles a '\n'. When the pending word fits, a non-empty line is closed as a paragraph end
    /// and the next line starts after the newline, while an empty line simply absorbs the newline
    /// and nothing is yielded. When the word does not fit, the line wraps as in ProcessSpace, but
    /// the new line is created already marked as a paragraph end because it carries the paragraph's
    /// last word.
    /// </summary>
    IEnumerable<LineOfText> ProcessNewLine()
    {
        if (hasSpaceForUnit)
        {
            unit.Reset(currentCharPos + 1);

            if (!currentLine.empty)
            {
                currentLine.breakParagraph = true;
                nextLine = new LineOfText(currentCharPos + 1, fmtLineHeight, false, book.text.Length);
                currentLine.CropLength(nextLine.start);

                float spaceMarkValue;
                // A space mark at the newline's position adds height in units of the current line
                // height, rounded and capped at the page height: a mark of 0.5 with a line height
                // of 40 adds 20.
                if (book.spaceMarks.TryGetValue(currentCharPos, out spaceMarkValue))
                {
                    var overridedFontSize = fc.overridedFontSize(fmt, sfs);
                    var fs = fc.GetFontSize(fmt.size, overridedFontSize);
                    var unitHeight = fc.GetLineHeight(fs);
                    currentLine.height += Mathf.RoundToInt(spaceMarkValue * unitHeight);
                    if (currentLine.height > pageHeight)
                    {
                        currentLine.height = pageHeight;
                    }
                }

                ResetLine();
                yield return currentLine;

                currentLine = nextLine;
            }
        }
        else
        {
            int rewind;
            // Only justified text is hyphenated; rewind is how far currentCharPos steps back so
            // the next line starts at the second part of the split word.
            if (fmt.alignment == BookLineAlignment.Justified && TryHyphenate(out rewind))
            {
                currentLine.hyphenated = true;
                currentCharPos -= rewind;
                // If the step back lands on a hyphen already in the word, the new line starts
                // after it and the hyphen stays on the old line.
                if (book.text[currentCharPos] == '-') ++currentCharPos;
            }
            else
            {
                // Without a split the whole word moves, and the next line starts at its first
                // character.
                currentCharPos = unit.startCharPos;
            }
            unit.Reset(currentCharPos);
            nextLine = new LineOfText(currentCharPos, fmtLineHeight, true, book.text.Length);
            currentLine.CropLength(nextLine.start);

            ResetLine();
            yield return currentLine;

            currentLine = nextLine;
        }
        yield break;
    }

    /// <summary>
    /// Completes the pending word at a space, or at a CJK character when realSpace is false. A
    /// fitting word is charged its width plus one space width, and the next word starts after the
    /// space or at the CJK character itself. A word that does not fit ends the current line,
    /// hyphenated when possible, and the new line, which is not a paragraph end, starts with the
    /// word or its second part.
    /// </summary>
    IEnumerable<LineOfText> ProcessSpace(bool realSpace)
    {
        if (hasSpaceForUnit)
        {
            // Example: 100 free, a word of 60 and a space of 8 leave 32 for the next word.
            currentLineFreeSpace -= unit.pixelSize + spaceSize;
            unit.Reset(currentCharPos + (realSpace ? 1 : 0));
        }
        else
        {
            int rewind;
            if (fmt.alignment == BookLineAlignment.Justified && TryHyphenate(out rewind))
            {
                currentLine.hyphenated = true;
                currentCharPos -= rewind;
                if (book.text[currentCharPos] == '-') ++currentCharPos;
            }
            else
            {
                currentCharPos = unit.startCharPos;
            }
            unit.Reset(currentCharPos);
            nextLine = new LineOfText(currentCharPos, fmtLineHeight, false, book.text.Length);
            currentLine.CropLength(nextLine.start);

            ResetLine();
            yield return currentLine;

            currentLine = nextLine;
        }
        yield break;
    }


    /// <summary>
    /// Control characters in the text are: '\a' for a format change, '\v' for an image, '\t' for
    /// an indent and '\f' for a page break. The last line is always yielded, even when it is empty.
    /// </summary>
    public virtual IEnumerable<LineOfText> GetLines()
    {

        // The first line gets the full page width; each line begun later through ResetLine gets
        // three space widths less.
        currentLineFreeSpace = pageWidth;

        SetupLiner(0);
        
        currentCharPos = 0;
        
        while (currentCharPos < book.text.Length)
        {
            currentChar = book.text[currentCharPos];
            if (currentChar == '\a')
            {
                ChangeFormat();
            }
            else if (currentChar == '\v')
            {
                AddSpaceForImage();
            }
            else if (currentChar == '\t')
            {
                // A tab takes five Normal-size space widths off the line, the same indent
                // PageRenderer applies.
                currentLineFreeSpace -= indentSize;
            }
            else if (currentChar == '\f')
            {
                // The line being built is flagged so BookPager starts a new page at it; its free
                // width is restored and the pending word restarts after the '\f'.
                currentLine.newPage = true;
                ResetLine();
                unit.Reset(currentCharPos + 1);
            }
            else if (currentChar >= FontConfig.ChineseRangeStart)
            {
                foreach (var l in ProcessChineseRange())
                {
                    yield return l;
                }
            }
            else if (currentChar == ' ')
            {
                foreach (var l in ProcessSpace(true))
                {
                    yield return l;
                }
            }
            else if (currentChar == '\n')
            {
                foreach (var l in ProcessNewLine())
                {
                    yield return l;
                }
            }
            else
            {
                // Any other character widens the pending word, and the line stops counting as
                // empty once that word has a nonzero width.
                unit.pixelSize += fc.Measure(fc.overridedFontSize(fmt, sfs), currentChar, fmt.size, fmt.style);
                currentLine.empty &= unit.empty;
            }

            currentCharPos++;
        }
        yield return currentLine;
    }

    /// <summary>
    /// Lays out one CJK character. A pending non-CJK word is first closed as if a space followed
    /// it. The character then goes on the line if it fits; otherwise the line is cut so that a
    /// character from chineseNotPermittedAtLineStart stays at its end, or a preceding character
    /// from chineseNotPermittedAtLineEnd moves down to the next line.
    /// </summary>
    IEnumerable<LineOfText> ProcessChineseRange()
    {
        // выгружаем неоформленный юнит, если он есть
        if (unit.pixelSize > 0)
        {
            var pos = currentCharPos;
            foreach (var l in ProcessSpace(false))
            {
                yield return l;
            }
            // A word moved to a new line is read again from its start, this character with it.
            if (currentCharPos != pos) yield break;
        }
            
        // расчитываем размер текущего символа
        var charWidth = fc.Measure(fc.overridedFontSize(fmt, sfs), currentChar, fmt.size, fmt.style);
        // Example: 20 units free and a character 24 wide means the line is full.
        var hasSpace = currentLineFreeSpace >= charWidth;
        if (hasSpace)
        {
            currentLineFreeSpace -= charWidth;
            currentLine.empty = false;
        }
        //если строка заполнилась и в начале новой не должно быть текущего символа, мы переносим текущий символ на конец старой          
        else if (chineseNotPermittedAtLineStart.Contains(currentChar))
        {
            // The character stays at the end of the old line, and the new line begins after it.
            // и, если конец старой не разрешен, переносим предыдущий символ в начало новой (нет проверки на невозможность переноса нескольких символов подряд, но мы считаем, что такое невозможно)
            if (currentLine.start > currentCharPos + 1 && chineseNotPermittedAtLineEnd.Contains(book.text[currentCharPos]))
            {
                currentCharPos -= 1;
            }
            // выгружаем текущую строку                
            currentLine.CropLength(currentCharPos + 1);
            yield return currentLine;
            // начинаем новую строку со следующего символа
            ResetLine();
            currentLine = new LineOfText(currentCharPos + 1, fmtLineHeight, false, book.text.Length);

        }
        // если строка заполнилась и в конце старой остался символ, который не разрешается иметь в конце
        else
        {
            //то переносим его на начало новой строки
            if (currentLine.start < currentCharPos - 1 && chineseNotPermittedAtLineEnd.Contains(book.text[currentCharPos - 1]))
            {
                // Reached only when the old line keeps at least one character ahead of the one
                // that moves down.
                currentCharPos -= 1;
            }
            // и выгружаем укороченную строку
            currentLine.CropLength(currentCharPos);
            yield return currentLine;
            ResetLine();
            // начинаем новую строку...
            currentLine = new LineOfText(currentCharPos, fmtLineHeight, false, book.text.Length);
        }
        unit.Reset(currentCharPos);
    }

    /// <summary>
    /// Restores the free width for a new line: page width less bugWidth, which is three space
    /// widths of the format active when SetupLiner ran.
    /// </summary>
    void ResetLine()
    {
        currentLineFreeSpace = pageWidth - bugWidth;
    }

    /// <summary>
    /// Loads the format at startPos and derives the widths and line height from it; the indent is
    /// five spaces of Normal size and style, whatever the format.
    /// </summary>
    void SetupLiner(int startPos)
    {
        fmt = book.GetFormatForPosition(startPos);
        unit.Reset(startPos);
        indentSize = 5 * fc.Measure(sfs, ' ', BookFontSize.Normal, FontStyle.Normal);

        fmtLineHeight = fc.GetLineHeight(fc.GetFontSize(fmt.size, sfs));

        currentLine = new LineOfText(startPos, fmtLineHeight, false, book.text.Length);
        spaceSize = fc.Measure(sfs, ' ', fmt.size, fmt.style);
        bugWidth = spaceSize * 3;
        dashSize = fc.Measure(sfs, '-', fmt.size, fmt.style);
    }
    int bugWidth;
    /// <summary>
    /// Finds the longest leading part of the pending word that still fits in the free width
    /// together with a hyphen and a space. The word and the character that ended it go to
    /// Hyphenator.hyphenateWord; if that gives no split, '-' characters after the first position
    /// are used as break points instead. Candidates are tried from shortest to longest, and the
    /// search stops at the first one that does not fit.
    /// </summary>
    bool TryHyphenate(out int rewind)
    {
        var txt = book.text.Substring(unit.startCharPos, currentCharPos - unit.startCharPos + 1);
        var split = Hyphenator.hyphenateWord(txt);
        var part0 = string.Empty;
        var part1 = string.Empty;
        if (split.Length > 1)
        {
            for (var i = 0; i < split.Length - 1; i++)
            {
                var s0 = string.Join(string.Empty, split, 0, i + 1);
                var s1 = string.Join(string.Empty, split, i + 1, split.Length - i - 1);
                var l0 = fc.Measure(sfs, s0, fmt.size, fmt.style) + dashSize;
                if (l0 + spaceSize <= currentLineFreeSpace)
                {
                    part0 = s0;
                    part1 = s1;
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            for (var i = 1; i < txt.Length; i++)
            {
                if (txt[i] == '-')
                {
                    var s0 = txt.Substring(0, i);
                    var s1 = txt.Substring(i + 1);
                    var l0 = fc.Measure(sfs, s0, fmt.size, fmt.style) + dashSize;
                    if (l0 + spaceSize <= currentLineFreeSpace)
                    {
                        part0 = s0;
                        part1 = s1;
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        
        var success = !String.IsNullOrEmpty(part0);
        // part1 still holds the space or newline that ended the word, hence the minus one: "мама "
        // splits into "ма" and "ма ", rewind is 2, and currentCharPos moves from the space back to
        // the second "м". An empty part0 means no part fits, and the caller moves the whole word.
        rewind = success ? part1.Length - 1 : 0;
        return success;
    }

    /// <summary>
    /// Turns the current line into an image line. Its height becomes the height the image uses on
    /// the page, and the drawn image height is kept so PageOfText can trim the margin on a page's
    /// first line. The image takes no width from the line.
    /// </summary>
    private void AddSpaceForImage()
    {
       // Each '\v' character must have an entry in imageMarks at the same position, or the lookup
       // throws.
       var data = book.imageMarks[currentCharPos];
        int w, h, usedH;
        book.GetImageHeight(data.config, pageWidth, pageHeight, out w, out h, out usedH);

        currentLine.height = usedH;
        currentLine.imageHeight = h;

        currentLine.empty = false;
    }

    /// <summary>
    /// The line takes the taller of its current height and the new format's height when it already
    /// has a word, a character or an image; otherwise it takes the new format's height.
    /// </summary>
    void ChangeFormat() {
        // A '\a' with no entry in formatMarks is logged, and the previous format stays in force.
        if (book.formatMarks.ContainsKey(currentCharPos)) {
            fmt = book.formatMarks[currentCharPos];
            // Widths and line height here use the format's overridden font size, while SetupLiner
            // measures with the settings size directly.
            var fontSize = fc.overridedFontSize(fmt, sfs);
            dashSize = fc.Measure(fontSize, '-', fmt.size, fmt.style);
            spaceSize = fc.Measure(fontSize, ' ', fmt.size, fmt.style);
            fmtLineHeight = fc.GetLineHeight(fc.GetFontSize(fmt.size, fontSize));
            if (unit.pixelSize > 0 || !currentLine.empty) {
                currentLine.height = Mathf.Max(currentLine.height, fmtLineHeight);
            }
            else {
                currentLine.height = fmtLineHeight;
            }
        }
        else {
            Debug.LogErrorFormat("bad format mark at pos: {0}", currentCharPos);
        }

        // Set on every format mark from whichever format is then active; BookPager centers a page
        // when any of its lines carries the flag.
        currentLine.verticalAlignCenter = fmt.insideH1;
    }
}
