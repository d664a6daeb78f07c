/*
 * Groups the lines of a liner of type T into fixed-size pages numbered from zero. The liner is
 * created through its parameterless constructor and configured at once. paginate pulls lines
 * lazily and yields each page as soon as a forced page break, or a line that no longer fits,
 * closes it.
 */
using System.Collections.Generic;

using UnityEngine;

public class BookPager<T> : IBookPager<T> where T : IBookLiner, new()
{
    
    private readonly int pageWidth;
    private readonly int pageHeight;
    private readonly IBookLiner liner;

    public BookPager(IBookData book, IFontConfig fc, int pageWidth, int pageHeight, SettingsFontSize sfs, bool isPortrait = false)
    {
        
        this.pageWidth = pageWidth;
        this.pageHeight = pageHeight;
        
        liner = new T();
        liner.Configure(book, fc, pageWidth, pageHeight, sfs, isPortrait);
    }
    
    public virtual IEnumerable<PageOfText> paginate()
    {

        var pageNum = 0;
        
        var page = new PageOfText(pageWidth, pageHeight, pageNum++);
        foreach (LineOfText line in liner.GetLines())
        {
            // A break closes the current page only if it already has lines, so a break at the very
            // start adds no empty page.
            if (line.newPage)
            {
                if (page.lines.Count > 0)
                {
                    yield return page;
                    page = new PageOfText(pageWidth, pageHeight, pageNum++);
                }
            }
            if (!page.AddLine(line))
            {
                yield return page;
                page = new PageOfText(pageWidth, pageHeight, pageNum++);
                page.AddLine(line);

            }
            // One centered line is enough to center the whole page.
            page.verticalAlignCenter |= line.verticalAlignCenter;
        }
        // The last page is yielded even when it holds no lines.
        yield return page;
    }
}
