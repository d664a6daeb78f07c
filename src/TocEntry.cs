/// <summary>
/// A table-of-contents entry: heading level and text offset fixed at creation; name, subheader and
/// page set later.
/// </summary>
public class TocEntry
{
    public readonly int level;
    public readonly int offset;
    public string name;
    public string subheader;
    public int page;

    public TocEntry(int level, int offset)
    {
        this.level = level;
        this.offset = offset;
    }
}
