/*
 * Parses book XML into one flat string plus side tables keyed by position, for a layout step to
 * use. The constructor reads the XML once, keeping stacks of open tag names, block helpers,
 * leading-space trim flags and table-of-contents entries. Start tags push onto these stacks and
 * recompute the pending format and margins, text nodes clean their text and append it, and end
 * tags pop and emit images and line or page breaks. Control characters in the text mark where side
 * data applies: '\a' a change in formatMarks, '\v' an image in imageMarks, '\n' a line end that
 * may carry a spaceMarks entry, '\f' a page break and '\t' an indent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Format of a run of text. AddText compares these fields by value to decide whether a new format
/// mark is written.
/// </summary>
[Serializable]
public struct BlockFormat
{
    public bool insideH1;
    public BookFontSize size;
    public FontStyle style;
    public BookLineAlignment alignment;

    public static BlockFormat Default
    {
        get
        {
            return new BlockFormat()
            { size = BookFontSize.Normal, style = FontStyle.Normal, alignment = BookLineAlignment.Left };
        }
    }

    public override string ToString()
    {
        return string.Format("inside: {0}, size: {1}, style: {2}, align: {3}", insideH1, size, style, alignment);
    }
}

public class BookData : IBookData
{
    public const char MDASH = '—';

    public const char NDASH = '–';

    public const char NBSP = '\u00A0';

    static readonly string NBSP_NDASH_SP = new string(new char[] { NBSP, NDASH, ' ' });

    static readonly string DIALOG_START = new string(new char[] { MDASH, NBSP });

    static readonly string DIALOG_START_AND_SPACE = new string(new char[] { MDASH, NBSP, ' ' });

    /// <summary>
    /// Tags that get a TagHelper, whose first text has its leading space trimmed and starts on a
    /// new line.
    /// </summary>
    static readonly HashSet<string> blockTags = new HashSet<string>()
    { "h1", "h2", "h3", "sub", "ep", "p", "pl", "pr", "pc", "d", "dl", "dr", "dc", "img", "br" ,"breakpage"};

    static readonly HashSet<string> paragraphTags = new HashSet<string>()
    { "p", "pl", "pr", "pc", "d", "dl", "dr", "dc"};

    static readonly HashSet<string> indentTags = new HashSet<string>() { "p", "pl", "d", "dl" };

    static readonly HashSet<string> dialogTags = new HashSet<string>() { "d", "dl", "dr", "dc" };

    /// <summary>
    /// Comma-joined set of every character seen in the book's text, plus the dash and space
    /// characters seeded in the constructor.
    /// </summary>
    public readonly string AllBookChars;

    StringBuilder sb;

    private HashSet<char> _chars;

    Stack<string> tagsStack;

    Stack<TagHelper> tagHelperStack;

    Stack<TocEntry> tocStack;

    Stack<bool> trimStack;

    /// <summary>
    /// Format in effect at the current end of sb. pendingFormat is the format the next text should
    /// have, and the two differ only until AddText writes a mark.
    /// </summary>
    BlockFormat storedFormat;

    BlockFormat pendingFormat;

    Dictionary<string, ImageConfigItem> imagesConfig;

    /// <summary>
    /// Line height of the Small book font at the Normal settings size, added below images in
    /// GetImageHeight.
    /// </summary>
    private int smallLineHeight;

    public string Hash128;

    private float _marginTop;

    private float _marginBottom;

    /// <summary>
    /// Set by BreakPage and used up by the next BreakLine, which writes '\f' after its newline.
    /// </summary>
    private bool breakPage;

    public BookData(
        IFontConfig fc, 
        Dictionary<string, ImageConfigItem> imagesConfig, 
        XmlReader reader, 
        string hash,
        string locale)
    {
        
        this.fc = fc;
        this.imagesConfig = imagesConfig;
        this.smallLineHeight = fc.GetLineHeight( fc.GetFontSize( BookFontSize.Small, SettingsFontSize.Normal ) );
        this.Hash128 = hash;
        _chars = new HashSet<char>()
        { MDASH, NDASH, ' ', '-', NBSP };
        this.storedFormat = BlockFormat.Default;

        spaceMarks = new Dictionary<int, float>();
        formatMarks = new Dictionary<int, BlockFormat>();
        imageMarks = new Dictionary<int, BookImage>();

        string attrImgSrc = string.Empty;

        toc = new List<TocEntry>();
        tocStack = new Stack<TocEntry>();

        trimStack = new Stack<bool>();

        string headerStart = string.Empty;
        sb = new StringBuilder();

        tagsStack = new Stack<string>();

        tagHelperStack = new Stack<TagHelper>();

        string elementText = string.Empty;
        while (reader.Read())
        {
            // Lower-cased, so tag matching ignores case. For end and empty elements this is the
            // name of the element being closed.
            string tagName = reader.Name.ToLower();
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    if (tagName == "book")
                    {
                        this.name = reader.GetAttribute("name");
                    }
                    if (tagName == "img")
                    {
                        attrImgSrc = reader.GetAttribute("src");
                    }
                    tagsStack.Push(tagName);
                    if ( blockTags.Contains( tagName ) )
                    {
                        float attrMarginTop;
                        // Only block tags get a helper, so text inside inline tags such as i or b
                        // reads the helper of the nearest enclosing block. A marginTop attribute
                        // is parsed with the invariant culture, and a missing or unparsable one
                        // becomes -1, which means the tag's default is used.
                        tagHelperStack.Push(new TagHelper()
                        {
                            breakLine = blockTags.Contains( tagName ),
                            indentLine = indentTags.Contains( tagName ),
                            name = tagName,
                            marginTop = float.TryParse(reader.GetAttribute("marginTop"), NumberStyles.Float, CultureInfo.InvariantCulture, out attrMarginTop) ? attrMarginTop : -1,
                        });
                    }
                    // Overwritten at every start tag, so the dialog dash prefixes only text that
                    // follows a dialog start tag before any other element opens. Example: in a d
                    // holding text and then an i, the first text gets the dash and the i's text
                    // does not.
                    headerStart = (dialogTags.Contains(tagName)) ? DIALOG_START : string.Empty;
                    // Block elements trim the leading space of the first text inside them; inline
                    // ones do not.
                    trimStack.Push( blockTags.Contains( tagName ) );
                    switch ( tagName )
                    {
                        // An h1 requests a page break when it opens and again when it closes. As a
                        // result a '\f' is written before the heading's first line and again
                        // before the next block's first line.
                        case    "h1": 
                            AddToc( 1 );
                            BreakPage();
                        break;
                        case    "h2": AddToc( 2 ); break;
                        case    "h3": AddToc( 3 ); break;
                    }
                    // Recomputed after the push so the next text sees this tag. AddTopMargin reads
                    // the top helper, which for an inline tag belongs to the enclosing block.
                    CheckBlockFormat();
                    AddTopMargin( tagName ); 
                    // A self-closing element has no end node, so it is closed here.
                    if (reader.IsEmptyElement)
                    {
                        goto case XmlNodeType.EndElement;
                    }
                    break;
                case XmlNodeType.EndElement:
                    // Adds a caption-less image when no text has been seen since the last end tag.
                    // An img with caption text was already added by the Text case and is skipped
                    // here.
                    if (tagsStack.Peek() == "img" && string.IsNullOrEmpty(elementText))
                    {
                        // image without caption
                        BreakLine();
                        AddImage(attrImgSrc, string.Empty, tagHelperStack.Peek().marginTop);
                    }
                    if (tagsStack.Peek() == "br")
                    {
                        BreakLine();
                    }
                    if (tagsStack.Peek() == "h1" || tagsStack.Peek() == "breakpage")
                    {
                        BreakPage();
                    }
                    // Every tag pops tagsStack and trimStack, but only block tags pop
                    // tagHelperStack, mirroring the pushes.
                    tagsStack.Pop();
                    if ( blockTags.Contains( tagName ) )
                    {
                        tagHelperStack.Pop();
                    }
                    trimStack.Pop();
                    CheckBlockFormat();
                    AddBottomMargin( tagName ); 
                    elementText = string.Empty;
                    break;
                case XmlNodeType.Text:
                    string name = tagsStack.Peek();
                    // When the block helper's breakLine flag is set, a new line is written first,
                    // carrying any pending spacing, page break and indent.
                    if (tagHelperStack.Peek().breakLine)
                    {
                        BreakLine();
                    }
                    // elementText holds the cleaned text of any element, captions included, and is
                    // reset at every end tag.
                    elementText = cleanText(reader.Value, headerStart);
                    // Example: for <p> Hello<b> world</b></p>, the p's text loses its leading
                    // space and the flag turns false, while b's text keeps " world" because b is
                    // not a block tag.
                    if (trimStack.Peek())
                    {
                        elementText = elementText.TrimStart();
                        trimStack.Pop();
                        trimStack.Push(false);
                    }
                    if (name == "h1" || name == "h2" || name == "h3")
                    {
                        // tocStack is only ever pushed, so Peek gives the entry of the most
                        // recently opened heading. A sub therefore needs a heading somewhere
                        // before it, or Peek throws on the empty stack.
                        tocStack.Peek().name = elementText;
                    }
                    if (name == "sub")
                    {
                        tocStack.Peek().subheader = elementText;
                    }
                    if (name == "img")
                    {
                        AddImage(attrImgSrc, elementText, tagHelperStack.Peek().marginTop);
                    }
                    if (!string.IsNullOrEmpty( elementText ))
                    {
                        AddText( elementText );
                    }
                    break;
            }
        }

        AllBookChars = string.Join(",", _chars.Select(x => x.ToString()).ToArray());

        // последний абзац должен заканчиваться нормальным переносом строки
        // иначе he результат верстки не соответствует ожидаемому
        sb.Append('\n');

        text = sb.ToString();
        // Replaced with an empty builder so the field no longer holds the finished text.
        this.sb = new StringBuilder();
    }

    public List<TocEntry> toc { get; private set; }

    public string name { get; private set; }

    public string text { get; private set; }

    public IDictionary<int, float> spaceMarks { get; private set; }

    // номер позиции в строке, с которого форматирование начнется изменяться
    public IDictionary<int, BlockFormat> formatMarks { get; private set; }

    // маркеры изображений. В строке маркер помечается символом 0x0B
    public IDictionary<int, BookImage> imageMarks { get; private set; }

    public IFontConfig fc { get; private set; }

    public IPagesProvider PagesProvider { get; set; }

    private void CheckBlockFormat()
    {
        // Starts from the last emitted format, so alignment carries over when no alignment tag is
        // open. The checks then run in order and later ones win. Example: text in a pc nested
        // inside a p ends up Justified, because the p/d check runs last.
        pendingFormat = storedFormat;

        if (tagsStack.Contains("h1") || tagsStack.Contains("h2") || tagsStack.Contains("h3"))
        {
            pendingFormat.alignment = BookLineAlignment.Center;
        }

        pendingFormat.insideH1 = tagsStack.Contains("h1");

        if (tagsStack.Contains("pr") || tagsStack.Contains("dr"))
        {
            pendingFormat.alignment = BookLineAlignment.Right;
        }

        if (tagsStack.Contains("pc") || tagsStack.Contains("dc") || tagsStack.Contains("img"))
        {
            pendingFormat.alignment = BookLineAlignment.Center;
        }

        if (tagsStack.Contains("p") || tagsStack.Contains("d"))
        {
            pendingFormat.alignment = BookLineAlignment.Justified;
        }

        if (tagsStack.Contains("i") && tagsStack.Contains("b"))
        {
            pendingFormat.style = FontStyle.BoldAndItalic;
        }
        else if (tagsStack.Contains("i"))
        {
            pendingFormat.style = FontStyle.Italic;
        }
        else if (tagsStack.Contains("b"))
        {
            pendingFormat.style = FontStyle.Bold;
        }
        else if (tagsStack.Contains("img") || tagsStack.Contains("sub"))
        {
            // эпиграфы
            pendingFormat.style = FontStyle.Italic;
        }
        else
        {
            pendingFormat.style = FontStyle.Normal;
        }

        // Size comes from the innermost tag only, and headings also force Bold. So an i inside an
        // h2 gets Normal size and Italic style, while the h2's own text gets H2 size and Bold.
        if (tagsStack.Count > 0)
        {
            switch ( tagsStack.Peek() )
            {
                case    "h1": 
                            pendingFormat.size = BookFontSize.H1;
                            pendingFormat.style = FontStyle.Bold;
                            break;
                case    "h2": 
                            pendingFormat.size = BookFontSize.H2;
                            pendingFormat.style = FontStyle.Bold;
                            break;
                case    "h3": 
                            pendingFormat.size = BookFontSize.H3;
                            pendingFormat.style = FontStyle.Bold;
                            break;
                case    "sub": pendingFormat.size = BookFontSize.Normal; break;
                case    "img": pendingFormat.size = BookFontSize.Small; break;
                default:    pendingFormat.size = BookFontSize.Normal; break;
            }
        }
    }

    private string cleanText(string src, string prefix)
    {
        if (string.IsNullOrEmpty( src ))
        {
            return string.Empty;
        }

        // Tracks whether the last character written was a collapsed space, so that each run of
        // whitespace becomes a single space.
        bool enSpace = false;
        var sb = new StringBuilder();

        if (!string.IsNullOrEmpty(prefix))
        {
            sb.Append(prefix);
        }

        foreach (char ch in src)
        {
            // Every input character is recorded for AllBookChars, including whitespace that is
            // collapsed afterwards.
            _chars.Add(ch);
            if (Char.IsWhiteSpace(ch))
            {
                if (!enSpace)
                {
                    sb.Append(' ');
                }
                enSpace = true;
            }
            else
            {
                enSpace = false;
                sb.Append(ch);
            }
        }
        // Order matters: spacing before punctuation is moved after it, an ellipsis whole, then
        // doubled spaces made by that are merged, then the space after a dialogue dash is removed.
        string str = sb.ToString()
            .Replace(" - ", NBSP_NDASH_SP)
            .Replace(" ,", ", ")
            .Replace(" ...", "... ")
            .Replace(" .", ". ")
            .Replace("  ", " ")
            .Replace(DIALOG_START_AND_SPACE, DIALOG_START);
        // Example: prefix em dash plus no-break space and source " Hello - there ,ok" give em
        // dash, no-break space, "Hello", no-break space, en dash, " there, ok". The space after
        // the dash is removed and the comma is moved before its space.
        return str;
    }

    void AddToc(int level)
    {
        // Records the position one past the current end of the text. toc and tocStack share the
        // entry, so the Text case can fill in its name later.
        var entry = new TocEntry(level, this.sb.Length + 1);
        tocStack.Push(entry);
        toc.Add(entry);
    }

    void AddTopMargin( string tagName )
    {
        // An explicit marginTop attribute wins. Otherwise h2 gets 0.5, paragraph tags get 0.25 and
        // every other tag gets 0.
        if (tagHelperStack.Count > 0 && tagHelperStack.Peek().marginTop != -1)
        {
            _marginTop = tagHelperStack.Peek().marginTop;
        }
        else
        {
            switch (tagName)
            {
                case "h2": _marginTop = 0.5f; break;
                case "img": _marginTop = 0f; break;
                default: _marginTop = 0f; break;
            }
            if (paragraphTags.Contains(tagName))
            {
                _marginTop = 0.25f;
            }
        }
    }

    void AddBottomMargin(string tagName)
    {
        // Only the tag being closed sets the bottom margin, replacing any earlier value; tags not
        // listed reset it to 0.
        switch ( tagName )
        {
            case "h1": _marginBottom = 1f; break;
            case "h2": _marginBottom = 0.5f; break;
            case "ep": _marginBottom = 2f; break;
            default: _marginBottom = 0f; break;
        }
    }

    void BreakLine()
    {
        TagHelper helper = tagHelperStack.Peek();
        helper.breakLine = false;
        // Top and bottom margins do not add up. Example: a closing h2 (0.5) followed by a p (0.25)
        // records a single 0.5 at this newline's position. Each mark is followed by a newline, so
        // no two marks share a key, and both margins are cleared once used.
        float margin = Mathf.Max(_marginTop, _marginBottom);
        if (margin > 0)
        {
            spaceMarks.Add(sb.Length, margin);
        }
        helper.marginTop = _marginTop;
        _marginTop = 0;
        _marginBottom = 0;

        sb.Append('\n');

        if (breakPage)
        {
            breakPage = false;
            sb.Append('\f');
        }
        if (helper.indentLine)
        {
            helper.indentLine = false;
            sb.Append('\t');
        }
    }

    void BreakPage()
    {
        breakPage = true;
    }

    void AddText(string text)
    {
        if (!storedFormat.Equals(pendingFormat))
        {
            // The mark's key is the position of the '\a' written next. A format is recorded only
            // when it differs from the last one.
            formatMarks.Add(sb.Length, pendingFormat);
            sb.Append('\a');
            storedFormat = pendingFormat;
        }
        sb.Append(text);
    }

    void AddImage(string src, string description, float marginTop)
    {
        ImageConfigItem item;
        // An unknown src logs an error and adds neither a mark nor '\v', so the image is dropped
        // from the text.
        if (imagesConfig.TryGetValue(src, out item))
        {
            imageMarks.Add(sb.Length, new BookImage(item, description));
            sb.Append('\v');
        }
        else
        {
            Debug.LogError("imagesAspect doesn't contains key: " + src);
        }
    }

    public BlockFormat GetFormatForPosition(int pos)
    {
        BlockFormat result = BlockFormat.Default;
        // Stops at the first key beyond pos, so it relies on the marks coming back in ascending
        // position, the order they were added while parsing. With no mark at or before pos, the
        // default format is returned.
        foreach (var kv in formatMarks)
        {
            if (kv.Key <= pos)
            {
                result = kv.Value;
            }
            else
            {
                break;
            }
        }
        return result;
    }

    public void GetImageHeight(
        ImageConfigItem item,
        int pageWidth,
        int pageHeight,
        out int w,
        out int h,
        out int space)
    {
        // Example: for a 600x1000 page, ratio 0.5 and aspect 2, imgSize 500 gives 500x250.
        // pageRatio is min(300/500, 500/250) = 0.6, so w=300 and h=150, the largest size of that
        // aspect within ratio times each page side. space adds one small line to the height,
        // capped at the page height.
        float imgSize = Mathf.Max( pageWidth, pageHeight ) * item.ratio;
        Vector2 roundedSize = new Vector2(imgSize, imgSize / item.aspect);
        float pageRatio = Mathf.Min( pageWidth * item.ratio / roundedSize.x, pageHeight * item.ratio / roundedSize.y );
        roundedSize *= pageRatio;
        w = (int)roundedSize.x;
        h = (int)roundedSize.y;
        space = Mathf.Min((int)roundedSize.y + smallLineHeight, pageHeight);
    }
}
