/*
 * One table-of-contents row. SetItem colours the labels for night mode, writes a one-based page
 * number (a spread number in landscape) and indents the name by entry level. Click turns the shown
 * number back into a zero-based page index and passes it to OnClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BookContentItemCtrl : CommonBehaviour {
    public Action<int> OnClick;

    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _description;
    [SerializeField]
    private Text _page;
    [SerializeField]
    private RectTransform _rtName;

    public int Page {
        // Reverses the number SetItem wrote. Portrait "5" gives 4; landscape "3" gives (3-1)*2 =
        // 4, the first page of that spread. int.Parse throws if the label is not an integer.
        get { return (int.Parse(_page.text)-1)*(IsPortrait ? 1 : 2); }
    }

    public void Click() {
        if (OnClick != null) OnClick(Page);
    }

    public void SetItem(TocEntry toc) {
        if (AppNightModeEnabled) {
            _name.color = Color.white;
            _description.color = Color.white;
            _page.color = Color.white;
        } else {
            Color c = new Color(0.195f, 0.195f, 0.195f, 1f);
            _name.color = c;
            _description.color = c;
            _page.color = c;
        }

        _name.text = toc.name;
        _description.text = toc.subheader;
        if (!IsPortrait) {
            // Landscape shows two pages per screen, so pages 4 and 5 both display as 3.
            _page.text = ((toc.page / 2) + 1).ToString();
            _description.resizeTextMaxSize = 32;
        } else {
            _page.text = (toc.page+1).ToString();
        }

        float percent;
        // Level 3 indents the name by 12% of the row width, level 2 by 8% and any other level by
        // 4%. Resetting offsetMin x to 0 lets the anchor alone set the indent.
        switch (toc.level) {
            case 3:
                percent = 0.12f;
                break;
            case 2:
                percent = 0.08f;
                break;
            default:
                percent = 0.04f;
                break;
        }
        _rtName.anchorMin = new Vector2(percent, _rtName.anchorMin.y);
        _rtName.offsetMin = new Vector2(0, _rtName.offsetMin.y);
    }

}
