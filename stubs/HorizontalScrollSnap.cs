// Stand-in for the UI Extensions library's HorizontalScrollSnap: pages side by side under Content,
// one page as wide as the snap's own rect.
using UnityEngine;

namespace UnityEngine.UI.Extensions {
    public class HorizontalScrollSnap : MonoBehaviour {
        public Transform Content;

        public int CurrentPage => CurrentScreen();

        /// <summary>The page that Content's position shows.</summary>
        public int CurrentScreen() {
            float width = ((RectTransform)transform).rect.width;
            int page = Mathf.RoundToInt(-((RectTransform)Content).anchoredPosition.x / width);
            return Mathf.Clamp(page, 0, Mathf.Max(0, Content.childCount - 1));
        }
    }
}
