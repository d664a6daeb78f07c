/*
 * A page filled line by line until its height is used up; start and end record the range of text
 * it covers.
 */
using System.Collections.Generic;
using System;
[Serializable]
public class PageOfText {

    public bool verticalAlignCenter = false;
				    	
    public int num;
    public int start;
    public int end;
    public int width, height;
    int remainingHeight;
    bool iAmNew = true;
    public readonly List<LineOfText> lines;

    public PageOfText(int width, int height, int num)
    {
        this.height = height;
        this.width = width;
        this.num = num;
        remainingHeight = height;
        lines = new List<LineOfText>();
    }

    /// <summary>
    /// Rejects a line taller than the remaining height. On a page's first line, an image line loses
    /// half its margin above the image, so height 300 with an image of 240 becomes 270; the change
    /// is made on the line object itself. end always follows the last accepted line.
    /// </summary>
    public bool AddLine(LineOfText line) {
        if (remainingHeight < line.height)
            return false;
        if (iAmNew)
        {
	        if(line.imageHeight > 0)
	        {
		        line.height -= (line.height - line.imageHeight) / 2;
	        }				    	
            start = line.start;
            iAmNew = false;
        }
        lines.Add(line);
        end = line.start + line.length;
        remainingHeight -= line.height;
        return true;
    }
}
