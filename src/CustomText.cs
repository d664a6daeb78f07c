/*
 * UI Graphic that draws text runs as quads from a font's dynamic atlas. Callers Clear, add runs
 * with AddText at positions measured down from the top-left pivot, then call Draw to schedule a
 * mesh rebuild. CharDataHandler gathers the characters used at each font size. _requestChars asks
 * the font to rasterize them every frame and before the mesh is built, so glyph info and UVs are
 * available. When this font's texture is rebuilt, the geometry is regenerated to match the new
 * atlas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomText : Graphic {
    
    [SerializeField]
    private Font font;
    private bool _dirty;
    private CharacterInfo _charInfo;
    private List<UnitOfText> _units;
    private RectTransform _rectTransform;
    private readonly CharDataHandler _charDataHandler = new CharDataHandler();
    private bool _charsDirty;
    /// <summary>
    /// Scratch quad reused for every glyph, filled clockwise from top-left.
    /// </summary>
    private UIVertex[] _tempUIVerts = new UIVertex[4];

    /// <summary>
    /// Returns the font atlas so glyph UVs sample the right texture.
    /// </summary>
    public override Texture mainTexture {
        get { return font != null ? font.material.mainTexture : base.mainTexture; }
    }

    protected override void OnPopulateMesh(VertexHelper vh) {
        if (font == null) return;

        _requestChars();
        vh.Clear();
        if (_units != null) {
            foreach (var unitOfText in _units) {
                // y is negated because AddText positions grow downward while UI y grows upward.
                var startPosition = new Vector3(unitOfText.position.x, -unitOfText.position.y, 0);
                char c;
                for (var i = 0; i < unitOfText.text.Length; i++) {
                    c = unitOfText.text[i];
                    // Characters missing from the atlas are skipped without advancing, so they
                    // take no space.
                    if (font.GetCharacterInfo(c, out _charInfo, unitOfText.fontSize)) {
                        _tempUIVerts[0].position = startPosition + new Vector3(_charInfo.minX, _charInfo.maxY);
                        _tempUIVerts[0].uv0 = _charInfo.uvTopLeft;
                        _tempUIVerts[0].color = unitOfText.color;
                        _tempUIVerts[1].position = startPosition + new Vector3(_charInfo.maxX, _charInfo.maxY);
                        _tempUIVerts[1].uv0 = _charInfo.uvTopRight;
                        _tempUIVerts[1].color = unitOfText.color;
                        _tempUIVerts[2].position = startPosition + new Vector3(_charInfo.maxX, _charInfo.minY);
                        _tempUIVerts[2].uv0 = _charInfo.uvBottomRight;
                        _tempUIVerts[2].color = unitOfText.color;
                        _tempUIVerts[3].position = startPosition + new Vector3(_charInfo.minX, _charInfo.minY);
                        _tempUIVerts[3].uv0 = _charInfo.uvBottomLeft;
                        _tempUIVerts[3].color = unitOfText.color;
                        vh.AddUIVertexQuad(_tempUIVerts);
                        startPosition += Vector3.right * _charInfo.advance;
                    }
                }
            }
        }
    }

    protected override void Awake() {
        _units = new List<UnitOfText>();
        base.Awake();
        _rectTransform = (RectTransform)transform;
        // A pivot of (0,1) puts the local origin at the rect's top-left corner.
        _rectTransform.pivot = Vector2.up;
    }

    /// <summary>
    /// Re-requesting every frame keeps the used glyphs in the dynamic atlas.
    /// </summary>
    private void Update() {
        _requestChars();
    }

    /// <summary>
    /// AddText alone does not redraw; SetAllDirty schedules the layout, vertex and material
    /// rebuild.
    /// </summary>
    public void Draw() {
        SetAllDirty();
        _dirty = true;
    }

    private void _requestChars() {
        foreach (var keyValuePair in _charDataHandler.data) {
            font.RequestCharactersInTexture(keyValuePair.Value.chars, keyValuePair.Key);
        }
    }

    /// <summary>
    /// Adding fontSize moves the stored y from the line top to the baseline: y 10 at size 20 puts
    /// the baseline 30 below the top. The default colour is (0,0,0,0), fully transparent, so
    /// callers must pass a colour for visible text.
    /// </summary>
    public void AddText(float x, float y, string txt, int fontSize, Color color = default(Color)) {
        _charsDirty = _charDataHandler.AddText(txt, fontSize);

        _units.Add(new UnitOfText {
            position = new Vector2(x, y + fontSize),
            text = txt,
            fontSize = fontSize,
            color = color
        });
    }

    private void OnEnable() {
        Font.textureRebuilt += fontTextureRebuild;
    }

    private void OnDisable() {
        Font.textureRebuilt -= fontTextureRebuild;
    }

    private void fontTextureRebuild(Font f) {
        if (f == font) {
            // Marking dirty while the canvas is already rebuilding would not take effect in this
            // pass, so the mesh is regenerated directly.
            if (CanvasUpdateRegistry.IsRebuildingGraphics() || CanvasUpdateRegistry.IsRebuildingLayout()) {
                UpdateGeometry();
            } else {
                SetAllDirty();
            }
        }
    }

    /// <summary>
    /// Drops all runs and character sets. The mesh keeps showing the old text until Draw is called.
    /// </summary>
    public void Clear() {
        _units = new List<UnitOfText>();
        _charDataHandler.Invalidate();
    }
}

/// <summary>
/// One run of text. Its position is the baseline start, measured down from the top.
/// </summary>
internal class UnitOfText {
    public Vector2 position;
    public string text;
    public int fontSize;
    public Color color;
}

/// <summary>
/// Collects distinct characters in first-seen order. The HashSet tests membership and the
/// StringBuilder supplies the string for RequestCharactersInTexture.
/// </summary>
internal class Storage {
    private readonly System.Text.StringBuilder sb = new System.Text.StringBuilder(1000);
    private readonly System.Collections.Generic.HashSet<char> _hs = new System.Collections.Generic.HashSet<char>();

    public string chars {
        get { return sb.ToString(); }
    }

    /// <summary>
    /// Returns true only if a new character was added: "abca" after "ab" adds only 'c'.
    /// </summary>
    public bool Eat(string text) {
        var changed = false;
        foreach (char c in text) {
            var isNewGlyph = _hs.Add(c);
            if (isNewGlyph) {
                sb.Append(c);
                changed = true;
            }
        }
        return changed;
    }
}

/// <summary>
/// Maps each font size to the characters used at it, because the font rasterizes every size
/// separately.
/// </summary>
internal class CharDataHandler {

    public Dictionary<int, Storage> data { get; private set; }

    public CharDataHandler() {
        Invalidate();
    }

    public void Invalidate() {
        data = new Dictionary<int, Storage>();
    }

    /// <summary>
    /// Creates the size bucket on first use. The result tells whether new characters appeared.
    /// </summary>
    public bool AddText(string txt, int size) {
        Storage storage;
        if (!data.TryGetValue(size, out storage)) {
            storage = new Storage();
            data.Add(size, storage);
        }
        return storage.Eat(txt);
    }
}
