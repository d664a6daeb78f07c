/*
 * Full-screen image viewer that shows a sprite, zooms it by pinch or double tap, and closes itself
 * after a lone single tap. Update does the work each frame while ScreenManager reports the
 * ImageViewer screen. GetTouches turns a two-finger pinch into a Scale call, and single-touch
 * handling sets closeTimer, which makes Close fire once the timer drops below zero. Every change
 * to zoom goes through Scale, which clamps it to 1..16 and applies it to the image's local scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class BImageViewer : CommonBehaviour
{

    public Image image;
    public RectTransform imageRectTransform;
    public ScrollRect scrollRect;
    public RectTransform rtCanvas;
    [Range(0, 1)]
    public float doubleClickTime = 0.25f;
    public GameObject magnifierPrefab;

    Vector2 canvasSize = Vector2.zero;

    /// <summary>
    /// Set while a single touch rests or moves, and by ShowImage, so that when the touch ends it
    /// does not start the quick close.
    /// </summary>
    bool ignore;
    float zoom;

    /// <summary>
    /// Counts down by frame time in Update, and Close runs once it goes negative. A value of 0.25
    /// gives a second tap a quarter second to replace it with 600.
    /// </summary>
    float closeTimer;
    Image backGroundImage;

    void Awake()
    {
        backGroundImage = GetComponent<Image>();
    }

    // Use this for initialization
    void Start()
    {
        canvasSize = rtCanvas.rect.size;
        Input.multiTouchEnabled = true;
    }

    void OnDestroy()
    {
        Input.multiTouchEnabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (canvasSize != rtCanvas.rect.size)
        {
            canvasSize = rtCanvas.rect.size;
            // Resets zoom to 1 whenever the canvas size changes.
            resize();
        }
        if (ScreenManager.currentScreen == AppScreen.ImageViewer)
        {
            GetTouches();

            closeTimer -= Time.deltaTime;
            if (closeTimer < 0)
            {
                Close();
            }
            
            if (Input.touchCount == 1)
            {
                Touch t = Input.GetTouch(0);
                if (t.phase == TouchPhase.Ended)
                {
                    if (t.tapCount == 2)
                    {
                        _doubleClick();
                    }
                    // Example: a clean single tap ends with tapCount 1 and ignore false, so the
                    // viewer closes 0.25 s later unless a second tap ends first. A double tap, a
                    // drag or the first tap after ShowImage sets 600 instead, and ignore is
                    // cleared after every ended touch.
                    closeTimer = (t.tapCount == 1 && !ignore) ? 0.25f : 600;
                    ignore = false;
                }
                else
                {
                    ignore |= (t.phase == TouchPhase.Stationary || t.phase == TouchPhase.Moved);
                }
            }
            else if (Input.touchCount > 0)
            {
                closeTimer = 600;
            }
        }
    }

    public void Scale(float amount)
    {
        // Example: a pinch that widens the finger gap by 10% gives amount 0.1, which adds 1.6 to
        // zoom. Scale(0) only clamps and reapplies the current zoom.
        zoom += amount * 16;
        zoom = Mathf.Clamp(zoom, 1, 16);

        imageRectTransform.localScale = new Vector2(zoom, zoom);
    }

    public void ShowImage(Sprite sprite, string description = "")
    {
        backGroundImage.color = AppNightModeEnabled ? new Color(0.25f, 0.25f, 0.25f, 1f) : Color.white;
        ignore = true;
        closeTimer = 600;
        image.sprite = sprite;

        // A new magnifier instance becomes a child of the image and keeps its local transform
        // values, so it follows the image's position and scale.
        GameObject m = Instantiate(magnifierPrefab);
        m.transform.SetParent(image.gameObject.transform, false);

        resize();
    }

    void _doubleClick()
    {
        closeTimer = 600;

        if (zoom < 1.1f)
        {
            zoom = 2;
        }
        else
        {
            zoom = 1;
        }
        Scale(0);
    }

    void resize()
    {
        zoom = 1;
        Scale(0);
    }

    public void Close()
    {
        if (ScreenManager.currentScreen == AppScreen.ImageViewer)
        {
            ScreenManager.GoToPrevScreen();
        }
    }

    void GetTouches()
    {
        // If there are two touches on the device...
        if (Input.touchCount == 2)
        {
            scrollRect.StopMovement();

            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = touchDeltaMag - prevTouchDeltaMag;

            // Relative change in finger distance; none while the previous distance is 0.
            float amount = prevTouchDeltaMag > 0 ? (deltaMagnitudeDiff / prevTouchDeltaMag) : 0;

            Scale(amount);
        }
    }
}
