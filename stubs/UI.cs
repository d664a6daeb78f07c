// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems,
// UnityEngine.SceneManagement): the members the reader's scripts and the host use.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    /// <summary>
    /// UnityEvent keeps plain delegates, and a graphic rebuilds its mesh only when
    /// CanvasUpdateRegistry.Rebuild finds it dirty.
    /// </summary>
    public class UnityEvent {
        event Action listeners;
        public void AddListener(Action a) => listeners += a;
        public void Invoke() => listeners?.Invoke();
    }

    public class UnityEvent<T> {
        event Action<T> listeners;
        public void AddListener(Action<T> a) => listeners += a;
        public void Invoke(T v) => listeners?.Invoke(v);
    }
}

namespace UnityEngine.EventSystems {
    public class PointerEventData {
        public Vector2 position { get; set; }
    }

    public interface IPointerDownHandler {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler {
        void OnPointerUp(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement {
    /// <summary>Loads at the end of the frame, with the host's builder of that scene.</summary>
    public static class SceneManager {
        public static void LoadScene(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
        /// <summary>
        /// Loads the same way as LoadScene and returns nothing, unlike Unity, which returns an
        /// AsyncOperation.
        /// </summary>
        public static void LoadSceneAsync(int sceneBuildIndex) => Engine.LoadScene(sceneBuildIndex);
    }
}

namespace UnityEngine.UI {
    public class VertexHelper {
        public readonly List<UIVertex[]> quads = new List<UIVertex[]>();
        public void Clear() => quads.Clear();
        public void AddUIVertexQuad(UIVertex[] verts) => quads.Add((UIVertex[])verts.Clone());
    }

    public static class CanvasUpdateRegistry {
        static bool rebuilding;

        public static bool IsRebuildingGraphics() => rebuilding;
        public static bool IsRebuildingLayout() => false;

        /// <summary>The canvas pass: each dirty graphic gets its mesh built.</summary>
        internal static void Rebuild(List<Graphic> graphics) {
            rebuilding = true;
            foreach (var g in graphics) {
                if (g.dirty) g.UpdateGeometry();
            }
            rebuilding = false;
        }
    }

    public class Graphic : MonoBehaviour {
        internal bool dirty = true;
        public Color color = Color.white;
        public readonly VertexHelper mesh = new VertexHelper();

        public RectTransform rectTransform => (RectTransform)transform;
        public virtual Texture mainTexture => null;

        protected virtual void Awake() {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh) {
            vh.Clear();
        }

        public void SetAllDirty() => dirty = true;

        public void UpdateGeometry() {
            dirty = false;
            OnPopulateMesh(mesh);
        }
    }

    public class Image : Graphic {
        public Sprite sprite;
        public float fillAmount = 1F;
        /// <summary>
        /// Does nothing, unlike Unity, which sizes the rect to the sprite's pixels.
        /// </summary>
        public void SetNativeSize() {
        }
    }

    public class Text : Graphic {
        public string text = string.Empty;
        public int resizeTextMaxSize = 40;
    }

    public class Button : MonoBehaviour {
        public readonly Events.UnityEvent onClick = new Events.UnityEvent();
    }

    /// <summary>Clamps value to min and max and raises onValueChanged when it changes.</summary>
    public class Slider : MonoBehaviour {
        float min, max = 1, current;
        public readonly Events.UnityEvent<float> onValueChanged = new Events.UnityEvent<float>();

        public float minValue {
            get { return min; }
            set { min = value; this.value = current; }
        }

        public float maxValue {
            get { return max; }
            set { max = value; this.value = current; }
        }

        public float value {
            get { return current; }
            set {
                var v = Mathf.Clamp(value, min, max);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class ScrollRect : MonoBehaviour {
        /// <summary>
        /// Does nothing, unlike Unity, which zeroes the scroll velocity.
        /// </summary>
        public void StopMovement() {
        }
    }
}
