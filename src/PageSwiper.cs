/*
 * Turns pointer gestures on the book screen into page turns. A horizontal drag of at least
 * MinSwipeDelta goes back when moving right and forward when moving left. A shorter press
 * activates a BBookImage under the pointer if there is one. Otherwise the right third turns
 * forward, the left third turns back and the middle opens the menu.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PageSwiper : CommonBehaviour, IPointerDownHandler, IPointerUpHandler {
    private Vector2 startPosition;

    [Range(1, 50)]
    public float MinSwipeDelta = 25;
    
    public void OnPointerDown(PointerEventData eventData) {
        if (ScreenManager.currentScreen != AppScreen.Book) return;
        startPosition = eventData.position;
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (ScreenManager.currentScreen != AppScreen.Book) return;
        // Vertical movement is dropped: a drag of (10, 80) has magnitude 10 and counts as a tap.
        var result = eventData.position - startPosition;
        result.y = 0;
        var mag = result.magnitude;
        if (mag < MinSwipeDelta) {
            // A zero-direction ray finds the 2D collider at the pointer position.
            RaycastHit2D hit =
                Physics2D.Raycast(eventData.position, Vector2.zero, Mathf.Infinity);

            if (hit.transform != null) {
                var bookImage = hit.transform.GetComponent<BBookImage>();
                if (bookImage != null) {
                    bookImage.clicked();
                }
            } else if (eventData.position.x > Screen.width*2/3) {
                BBook.NextPage();
            } else if (eventData.position.x < Screen.width/3) {
                BBook.PrevPage();
            }
            else {
                ScreenManager.ShowMenu();
            }
            return;
        }

        // Only the sign of x matters here.
        if ((result / mag).x > 0) {
            BBook.PrevPage();
        } else {
            BBook.NextPage();
        }
    }
}
