/*
 * Caches the finished page lists for four layouts: the Normal or Large font setting, each in
 * portrait and landscape. SetPages stores a list for one layout, and the TryGet methods read it
 * back, reporting false while that layout has none. The lookups by offset, count and number reuse
 * the tmpPages field as the target of TryGetPagesIfReady, so after a hit it refers to the cached
 * list itself.
 */
using System.Collections.Generic;

public class PageProvider: IPagesProvider
{
    /// <summary>
    /// np and nl hold Normal size in portrait and landscape; lp and ll hold Large size.
    /// </summary>
    private IList<PageOfText> np, lp, nl, ll;
    
    private IList<PageOfText> tmpPages = new List<PageOfText>();

    public PageProvider()
    {
    }

    /// <summary>
    /// Only Normal and Large are matched, and any other value reports not ready; target is left
    /// unchanged on a miss.
    /// </summary>
    public bool TryGetPagesIfReady(SettingsFontSize appFontSize, bool isPortrait, ref IList<PageOfText> target)
    {
        if (appFontSize == SettingsFontSize.Large && isPortrait && lp != null)
        {
            target = lp;
            return true;
        }
        
        if (appFontSize == SettingsFontSize.Normal && isPortrait && np != null)
        {
            target = np;
            return true;
        }

        if (appFontSize == SettingsFontSize.Large && !isPortrait && ll != null)
        {
            target = ll;
            return true;
        }
        
        if (appFontSize == SettingsFontSize.Normal && !isPortrait && nl != null)
        {
            target = nl;
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// num must be a valid index into the cached list; on a miss, a blank 0 by 0 page numbered 0 is
    /// returned with false.
    /// </summary>
    public bool TryGetPageIfReady(SettingsFontSize appFontSize, bool isPortrait, int num, out PageOfText target)
    {
        IList<PageOfText> pages = new List<PageOfText>();
        if (TryGetPagesIfReady(appFontSize, isPortrait, ref pages))
        {
            target = pages[num];
            return true;
        }

        target = new PageOfText(0, 0, 0);
        return false;
    }

    /// <summary>
    /// Keeps the given list by reference; passing null makes that layout unready again.
    /// </summary>
    public void SetPages(SettingsFontSize appFontSize, bool isPortrait,
            IList<PageOfText> target)
    {
        if (appFontSize == SettingsFontSize.Normal && isPortrait)
        {
            np = target;
        }
        if (appFontSize == SettingsFontSize.Normal && !isPortrait)
        {
            nl = target;
        }
        
        if (appFontSize == SettingsFontSize.Large && isPortrait)
        {
            lp = target;
        }
        if (appFontSize == SettingsFontSize.Large && !isPortrait)
        {
            ll = target;
        }
    }

    /// <summary>
    /// Returns the first page whose text range holds offset. A page's end is cut back to the next
    /// page's start when the two overlap: with page 3 ending at 1500 and page 4 starting at 1480,
    /// offset 1490 maps to page 4. An offset that no page holds maps to the last page, which is -1
    /// when the list is empty.
    /// </summary>
    public bool TryGetPageByOffsetIfReady(SettingsFontSize appFontSize, bool isPortrait,int offset, ref int pageNum)
    {
        if (!TryGetPagesIfReady(appFontSize, isPortrait, ref tmpPages))
        {
            return false;
        }

        for (int i = 0; i < tmpPages.Count; i++)
        {
            if (offset >= tmpPages[i].start)
            {
                var end = i + 1 < tmpPages.Count && tmpPages[i + 1] != null && tmpPages[i+1].start < tmpPages[i].end 
                    ? tmpPages[i].end - (tmpPages[i].end - tmpPages[i+1].start) 
                    : tmpPages[i].end;
                if (offset < end)
                {
                    pageNum = i;
                    return true;
                }
            }
        }
        
        pageNum = tmpPages.Count - 1;
        return true;
    }

    public int GetPagesCount(SettingsFontSize sfs, bool isPortrait)
    {
        if (!TryGetPagesIfReady(sfs, isPortrait, ref tmpPages))
        {
            return 0;
        }

        return tmpPages.Count;
    }

    public bool TryGetPageOffsetByNumIfReady(SettingsFontSize appFontSize, bool isPortrait, int pageNum, ref int offset)
    {
        if (!TryGetPagesIfReady(appFontSize, isPortrait, ref tmpPages))
        {
            return false;
        }

        // pageNum must be a valid page index.
        offset = tmpPages[pageNum].start;
        return true;
    }
}
