/*
 * One page of the book, filled by render calls and emptied for reuse. RenderText routes each
 * string to one of four CustomText layers by style. RenderImage adds clickable image objects under
 * images, AlignVertical shifts content for centred chapters and sizes the chapter frame, and Draw
 * then draws the four layers. Destroy either hides the page at once or slides it off in a
 * coroutine; both paths call Clear and deactivate the page, which lets BBook's pool reuse it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BPage : CommonBehaviourWithEvents, IBookPageRenderer {
    [SerializeField] GameObject bookImagePrefab;
    [SerializeField] GameObject magnifierPrefab;

    [SerializeField] RectTransform rtChapterFrame;
    [SerializeField] Image imgChapterFrameBase;
    [SerializeField] Sprite normalFrameBaseSprite;
    [SerializeField] Image imgChapterFrameTop;
    [SerializeField] Sprite normalFrameTopSprite;

    [SerializeField] Transform images;

    public GameObject mask;
    public GameObject background;

    [SerializeField] CustomText normalText;
    [SerializeField] CustomText italicText;
    [SerializeField] CustomText boldText;
    [SerializeField] CustomText boldItalicText;

    private RectTransform pageRect;
    private Image imgBackground;

    /// <summary>
    /// The margin is held as an equal inset of the page rect on all four sides, e.g. 86 gives
    /// offsetMin (86, 86) and offsetMax (-86, -86); the getter reads it back from the left inset.
    /// </summary>
    public int MarginPx {
        get {
            return (int)pageRect.offsetMin.x;
        }
        set {
            pageRect.offsetMin = new Vector2(value, value);
            pageRect.offsetMax = new Vector2(-value, -value);
        }
    }

    /// <summary>
    /// Frame size depends on the shorter screen side: under 1080 px the mini size and a 140 px tail
    /// are used, otherwise the normal size, sprites and a 300 px tail.
    /// </summary>
    void UpdateFrames(
        int pageWidth, int pageHeight,
        int firstLineHeight, int filledHeight, int freeSpace
        ) {

        Vector2 chapterFrameMiniSize = new Vector2(338.0F, 327.0F);
        Vector2 chapterFrameNormalSize = new Vector2(664.0F, 642.0F);

        rtChapterFrame.gameObject.SetActive(true);
        Canvas.ForceUpdateCanvases();

        Vector2 baseSize;
        bool isMini = Mathf.Min(Screen.width, Screen.height) < 1080;
        float shadowTailHeight;
        if (isMini) {
            baseSize = chapterFrameMiniSize;
            shadowTailHeight = 140.0F;
        }
        else {
            shadowTailHeight = 300.0F;
            baseSize = chapterFrameNormalSize;
            imgChapterFrameBase.sprite = normalFrameBaseSprite;
            imgChapterFrameTop.sprite = normalFrameTopSprite;
            imgChapterFrameTop.SetNativeSize();
        }

        // Example, normal size, filledHeight 400: h = max(700, 642) = 700 and y rises by 350 - 200
        // = 150; filledHeight / 2 is integer division.
        var h = Mathf.Max(filledHeight + shadowTailHeight, baseSize.y);
        var y = rtChapterFrame.anchoredPosition.y - filledHeight / 2 + h / 2F; // it's only correct with assumption that the frame is positioned at first line top

        rtChapterFrame.sizeDelta = new Vector2(pageWidth + 3 * MarginPx / 2, h);
        rtChapterFrame.anchoredPosition = new Vector2(0, y);
    }

    protected override void HandlerNightModeChanged() {
        if (imgBackground != null) {
            imgBackground.color = AppNightModeEnabled ? new Color(0.25F, 0.25F, 0.25F) : Color.white;
        }
    }

    void Awake() {
        pageRect = GetComponent<RectTransform>();
        imgBackground = background.GetComponent<Image>();
    }

    void OnEnable() {
        HandlerNightModeChanged();
    }

    /// <summary>
    /// Never destroys the GameObject: with no animation the page is cleared and hidden at once,
    /// otherwise SlideOff does so after moving it off.
    /// </summary>
    public void Destroy(BookPageAnimation anim = BookPageAnimation.None) {
        transform.SetParent(transform.root); // workaround bug with wrong placement while LayoutRebuilder is active

        switch (anim) {
            case BookPageAnimation.ToLeft:
                StartCoroutine(SlideOff(Vector3.left));
                break;
            case BookPageAnimation.ToRight:
                StartCoroutine(SlideOff(Vector3.right));
                break;
            default:
                Clear();
                gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Moves 3500 units per second until x passes -width/2 going left or 1.5 * width going right; a
    /// 1920 px screen with an 86 px margin gives width 1748 and bounds -874 and 2622. The page
    /// always moves at least one frame.
    /// </summary>
    IEnumerator SlideOff(Vector3 dir) {
        bool check = true;

        var width = Screen.width - 2 * MarginPx;

        mask.SetActive(true);

        while (check) {
            transform.Translate(dir * Time.deltaTime * 3500);

            yield return null;
            check = dir == Vector3.left ? transform.position.x > -width / 2 : transform.position.x < width * 1.5;
        }

        Clear();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Does nothing unless verticalAlignCenter is set; the chapter frame is sized on every page
    /// except page 0.
    /// </summary>
    public void AlignVertical(int filledHeight, int freeSpace, int w, int h, bool verticalAlignCenter, int pageNum, int firstLineHeight) {
        if (verticalAlignCenter) {
            if (0 != pageNum) {
                UpdateFrames(w, h, firstLineHeight, filledHeight, freeSpace); // align frame
            }

            // align chapter by center
            for (int i = 1; i < transform.childCount; i++) // start from i = 1, because the first child is maskable
            {
                RectTransform rt = (RectTransform)transform.GetChild(i);
                var v2 = rt.anchoredPosition;
                var fillIdx = 1F * filledHeight / h;
                // The shift shrinks as the page fills: h 1000 and filledHeight 250 give fillIdx
                // 0.25, moving child 1 down 375 and later children 405; a full page is not moved.
                v2.y -= h * Mathf.Lerp(i == 1 ? 0.5F : 0.54F, 0.0F, fillIdx);
                rt.anchoredPosition = v2;
            }
        }
    }

    /// <summary>
    /// The colour is taken from the night-mode setting at render time; any style other than the
    /// three named ones goes to the normal layer.
    /// </summary>
    public void RenderText(string str, FontStyle style, int fontSize, int x, int y) {
        var color = GameData.Settings.NightModeEnabled ? Color.white : Color.black;
        switch (style) {
            case FontStyle.Italic:
                italicText.AddText(x, y, str, fontSize, color);
                break;
            case FontStyle.Bold:
                boldText.AddText(x, y, str, fontSize, color);
                break;
            case FontStyle.BoldAndItalic:
                boldItalicText.AddText(x, y, str, fontSize, color);
                break;
            default:
                normalText.AddText(x, y, str, fontSize, color);
                break;
        }
    }

    /// <summary>
    /// Positions are reset to zero so offsets applied during earlier rendering do not carry over to
    /// the next use of this pooled page.
    /// </summary>
    public void Clear() {
        normalText.rectTransform.anchoredPosition = Vector2.zero;
        normalText.Clear();

        boldText.rectTransform.anchoredPosition = Vector2.zero;
        boldText.Clear();

        italicText.Clear();
        italicText.rectTransform.anchoredPosition = Vector2.zero;

        boldItalicText.Clear();
        boldItalicText.rectTransform.anchoredPosition = Vector2.zero;

        (images as RectTransform).anchoredPosition = Vector2.zero;
        // Destroys every Image under images, which removes the image objects that RenderImage
        // added.
        foreach (Image img in images.GetComponentsInChildren<Image>()) {
            Destroy(img.gameObject);
        }

        rtChapterFrame.anchoredPosition = Vector2.zero;
        rtChapterFrame.gameObject.SetActive(false);
        mask.SetActive(false);
    }

    public void Draw() {
        normalText.Draw();
        italicText.Draw();
        boldText.Draw();
        boldItalicText.Draw();
    }

    /// <summary>
    /// The sprite loads from Resources under img/ plus the configured source. The object is placed
    /// offsetY + space below its anchor, and its collider matches the rect, shifted down by half
    /// its height (h 300 gives offset (0, -150)).
    /// </summary>
    public void RenderImage(BookImage bi, int offsetY, int w, int h, int space) {
        var definition = "img/" + bi.config.source;

        GameObject o = Instantiate(bookImagePrefab);
        o.transform.SetParent(images, false);

        Sprite sprite = Resources.Load(definition, typeof(Sprite)) as Sprite;
        Image image = o.GetComponent<Image>();
        image.sprite = sprite;

        BBookImage bbookImage = o.GetComponent<BBookImage>();
        bbookImage.bookImage = bi;

        RectTransform imgRect = o.GetComponent<RectTransform>();
        imgRect.sizeDelta = new Vector2(w, h);
        var y = -offsetY - space;
        imgRect.anchoredPosition = new Vector2(imgRect.anchoredPosition.x, y);

        if (bi.config.magnifier) {
            GameObject magnifier = Instantiate(magnifierPrefab);
            magnifier.transform.SetParent(o.transform, false);
        }

        BoxCollider2D col = o.GetComponent<BoxCollider2D>();
        col.size = imgRect.sizeDelta;
        col.offset = new Vector2(0, -col.size.y / 2F);
    }
}
