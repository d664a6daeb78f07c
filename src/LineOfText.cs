/// <summary>
/// A laid-out line: a range of the book text with its height and flags. The length runs to the end
/// of the text until CropLength sets it from the next line's start, so start 120 cropped at 180
/// gives 60.
/// </summary>
public class LineOfText {

	public bool verticalAlignCenter;
	public int height = 0;
    public int imageHeight = 0;
    public int start, length;
    public bool hyphenated;
    public bool breakParagraph;
    public bool newPage;
    public bool empty;


    public LineOfText(int start, int height, bool breakParagraph, int textLength)
    {
        this.start = start;
        this.height = height;
        this.breakParagraph = breakParagraph;
        hyphenated = false;
        empty = true;
        length = textLength - start;
    }
    
    public void CropLength(int nextLineStart)
    {
        length = nextLineStart - start;
    }
}
