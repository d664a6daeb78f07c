/// <summary>
/// A run of text placed on a line: its x offset, its format and the count of word gaps before it,
/// used for justification.
/// </summary>
public class LineUnit
{
    public int wordIndex;
    public int offset;
    public BlockFormat fmt;
    public string txt;

    public LineUnit(int wordIndex, int offset, BlockFormat fmt, string txt)
    {
        this.wordIndex = wordIndex;
        this.offset = offset;
        this.fmt = fmt;
        this.txt = txt;
    }
}
