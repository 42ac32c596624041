// Stand-in for Unity's UI package (UnityEngine.UI): graphics and their meshes, text, controls, scroll view and fitters, keeping the values set on them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static readonly HashSet<Graphic> _dirty = new HashSet<Graphic>();
        static Material _defaultMaterial;
        Material _material;
        Color _color = Color.white;
        /// <summary>The mesh last built for this graphic, after its mesh effects.</summary>
        internal List<UIVertex> _vertices = new List<UIVertex>();

        static Graphic()
        {
            PlayerLoop.OnFrame += RebuildDirty;
            PlayerLoop.OnReset += () => { _dirty.Clear(); BaseMeshEffect._added.Clear(); };
        }
        protected Graphic() { SetVerticesDirty(); }

        public virtual Color color { get { return _color; } set { if (_color != value) { _color = value; SetVerticesDirty(); } } }
        public bool raycastTarget { get; set; } = true;
        /// <summary>The material set, else the shared default UI material.</summary>
        public virtual Material material
        {
            get { return _material ?? _defaultMaterial ?? (_defaultMaterial = new Material("Default UI Material")); }
            set { _material = value; }
        }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
        public virtual void SetVerticesDirty() { _dirty.Add(this); }

        /// <summary>Builds this graphic's mesh: one quad over its rect.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var r = rectTransform.rect;
            vh.AddQuad(new Vector2(r.xMin, r.yMax), new Vector2(r.xMax, r.yMin), color);
        }

        // As Unity's canvas update after LateUpdate: each dirty active graphic rebuilds its mesh and runs its mesh effects on it.
        static void RebuildDirty()
        {
            foreach (var e in BaseMeshEffect._added.ToArray())
            {
                var g = e.gameObject != null ? e.GetComponent<Graphic>() : null;
                if (g != null) g.SetVerticesDirty();
            }
            BaseMeshEffect._added.Clear();
            foreach (var g in new List<Graphic>(_dirty))
            {
                if (g._destroyed || g.gameObject == null || g.gameObject._isAsset) { _dirty.Remove(g); continue; }
                if (!g.IsActive()) continue;
                _dirty.Remove(g);
                var vh = new VertexHelper();
                try
                {
                    g.OnPopulateMesh(vh);
                    foreach (var m in g.GetComponents<IMeshModifier>())
                        if (((Behaviour)m).isActiveAndEnabled) m.ModifyMesh(vh);
                }
                catch (Exception ex) { Debug.LogException(ex); }
                g._vertices = vh._verts;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        Sprite _sprite;
        float _fillAmount = 1f;

        public Sprite sprite { get { return _sprite; } set { if (_sprite != value) { _sprite = value; SetVerticesDirty(); } } }
        /// <summary>
        /// Unity marks the mesh dirty only when the clamped value changes, but this setter marks it
        /// every time. The fill never reaches the mesh here: Image keeps Graphic's plain quad,
        /// while Unity's Image builds its mesh from the sprite, image type and fillAmount.
        /// </summary>
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
        public float alphaHitTestMinimumThreshold { get; set; }
        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public void SetNativeSize()
        {
            if (_sprite == null) return;
            rectTransform.anchorMax = rectTransform.anchorMin;
            // Unity divides the sprite's size by the image's pixelsPerUnit, the sprite's pixels
            // per unit over the canvas's reference; this stub uses the pixel size as it stands.
            rectTransform.sizeDelta = _sprite.rect.size;
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        string _text = "";
        int _fontSize = 14;
        readonly TextGenerator _layoutGenerator = new TextGenerator();

        public virtual string text { get { return _text; } set { value = value ?? ""; if (_text != value) { _text = value; SetVerticesDirty(); } } }
        public int fontSize { get { return _fontSize; } set { _fontSize = value; SetVerticesDirty(); } }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public bool supportRichText { get; set; } = true;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public float pixelsPerUnit { get { var c = canvas; return c != null ? c.scaleFactor : 1f; } }
        public TextGenerator cachedTextGeneratorForLayout { get { return _layoutGenerator; } }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                fontSize = fontSize, lineSpacing = lineSpacing, richText = supportRichText, textAnchor = alignment,
                generationExtents = extents, scaleFactor = pixelsPerUnit, horizontalOverflow = horizontalOverflow,
            };
        }
        /// <summary>The width of the longest line, estimated from the characters and font size.</summary>
        public float preferredWidth { get { return _layoutGenerator.GetPreferredWidth(_text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit; } }
        /// <summary>The height of the lines, wrapped at the rect's width.</summary>
        public float preferredHeight
        {
            get { return _layoutGenerator.GetPreferredHeight(_text, GetGenerationSettings(new Vector2(rectTransform.rect.width, 0f))) / pixelsPerUnit; }
        }

        /// <summary>One quad per character (an empty one for a line break), as Unity's text mesh, laid out from the rect's top left.</summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Unity's Text draws nothing without a font and places glyphs by font, alignment and
            // wrapping. This mesh has no font, ignores alignment and overflow, and breaks lines
            // only at '\n'.
            var r = rectTransform.rect;
            float x = r.xMin, y = r.yMax, line = TextGenerator.LineHeight(fontSize, lineSpacing);
            foreach (var c in _text)
            {
                float w = c == '\n' ? 0f : TextGenerator.Advance(c, fontSize);
                vh.AddQuad(new Vector2(x, y), new Vector2(x + w, y - (c == '\n' ? 0f : fontSize)), color);
                x += w;
                if (c == '\n') { x = r.xMin; y -= line; }
            }
        }
    }

    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite, pressedSprite, selectedSprite, disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        Graphic _targetGraphic;
        public bool interactable { get; set; } = true;
        public Transition transition { get; set; } = Transition.ColorTint;
        public SpriteState spriteState { get; set; }
        /// <summary>The graphic set, else the one on this object (an Image, as on Unity's default controls).</summary>
        public Graphic targetGraphic
        {
            // Unity's getter returns only the field, which is null until set, and it never adds a
            // component.
            get { return _targetGraphic ?? (_targetGraphic = GetComponent<Graphic>() ?? gameObject.AddComponent<Image>()); }
            set { _targetGraphic = value; }
        }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        float _value, _minValue, _maxValue = 1f;
        RectTransform _fillRect;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float minValue { get { return _minValue; } set { _minValue = value; Set(_value); } }
        public float maxValue { get { return _maxValue; } set { _maxValue = value; Set(_value); } }
        /// <summary>Clamped to the range; listeners hear each change.</summary>
        public float value { get { return _value; } set { Set(value); } }
        /// <summary>The fill bar; a default slider's "Fill Area/Fill" child is made when none was set.</summary>
        public RectTransform fillRect
        {
            get
            {
                // In Unity, fillRect stays null until assigned and nothing is created. Unity also
                // moves the fill's anchors with the value, which this stub never does.
                if (_fillRect == null)
                {
                    var area = new GameObject("Fill Area").transform;
                    area.SetParent(transform, false);
                    _fillRect = (RectTransform)new GameObject("Fill").transform;
                    _fillRect.SetParent(area, false);
                }
                return _fillRect;
            }
            set { _fillRect = value; }
        }
        void Set(float input)
        {
            float v = Mathf.Clamp(input, _minValue, _maxValue);
            if (_value == v) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        string _text = "";

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        /// <summary>Listeners of onValueChanged hear each change.</summary>
        public string text
        {
            get { return _text; }
            set
            {
                value = value ?? "";
                if (_text == value) return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        RectTransform View { get { return viewport ?? (RectTransform)transform; } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }
        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        // As Unity: where the view sits over the content, 0 at the content's left/bottom edge and 1 at its right/top.
        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            float contentMin = ContentMin(axis), hidden = content.rect.size[axis] - View.rect.size[axis];
            float viewMin = View.rect.min[axis];
            if (hidden <= 0f) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }
        void SetNormalized(float value, int axis)
        {
            if (content == null) return;
            float hidden = content.rect.size[axis] - View.rect.size[axis];
            float offset = View.rect.min[axis] - value * hidden - ContentMin(axis);
            if (Mathf.Abs(offset) < 0.01f) return;
            var p = content.localPosition;
            p[axis] += offset;
            content.localPosition = p;
            var v = velocity;
            v[axis] = 0f;
            velocity = v;
            // Unity raises onValueChanged in its LateUpdate after the content moves, not inside
            // this setter as happens here.
            onValueChanged.Invoke(normalizedPosition);
        }
        // The content's lower edge on this axis in the view's local space.
        float ContentMin(int axis)
        {
            var p = View.InverseTransformPoint(content.TransformPoint(new Vector3(content.rect.xMin, content.rect.yMin)));
            return p[axis];
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Unity's CanvasScaler sets the canvas's scaleFactor from these values; this one sets
        /// nothing.
        /// </summary>
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
        /// <summary>
        /// Unity's fitter resizes the rect from these settings; this one only stores them.
        /// </summary>
        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
    }

    public interface IMeshModifier { void ModifyMesh(VertexHelper verts); }

    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        // New effects mark their graphic for a rebuild at the next canvas update.
        internal static readonly List<BaseMeshEffect> _added = new List<BaseMeshEffect>();
        protected BaseMeshEffect() { _added.Add(this); }
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        /// <summary>
        /// Unity's Shadow setters mark the graphic's mesh dirty. These auto-properties do not, so a
        /// change shows only after some other rebuild.
        /// </summary>
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
        public bool useGraphicAlpha { get; set; } = true;

        /// <summary>As Unity: a copy of the triangles, offset by effectDistance in effectColor, under the originals.</summary>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            var all = new List<UIVertex>(verts.Count * 2);
            foreach (var v in verts)
            {
                var s = v;
                s.position += (Vector3)effectDistance;
                Color c = effectColor;
                if (useGraphicAlpha) c.a *= v.color.a / 255f;
                s.color = c;
                all.Add(s);
            }
            all.AddRange(verts);
            vh.Clear();
            vh.AddUIVertexTriangleStream(all);
        }
    }

    /// <summary>Unity's mesh builder: a list of vertices and the triangles' indices into it.</summary>
    public class VertexHelper : IDisposable
    {
        internal readonly List<UIVertex> _verts = new List<UIVertex>();
        readonly List<int> _indices = new List<int>();

        public int currentVertCount { get { return _verts.Count; } }
        public int currentIndexCount { get { return _indices.Count; } }
        public void Clear() { _verts.Clear(); _indices.Clear(); }
        public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = _verts[i]; }
        public void SetUIVertex(UIVertex vertex, int i) { _verts[i] = vertex; }
        public void AddVert(UIVertex v) { _verts.Add(v); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0) { _verts.Add(new UIVertex { position = position, color = color, uv0 = uv0, normal = Vector3.back, tangent = new Vector4(1, 0, 0, -1) }); }
        public void AddTriangle(int idx0, int idx1, int idx2) { _indices.Add(idx0); _indices.Add(idx1); _indices.Add(idx2); }
        /// <summary>The triangle list: each triangle's three vertices in order.</summary>
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); foreach (var i in _indices) stream.Add(_verts[i]); }
        public void AddUIVertexStream(List<UIVertex> verts, List<int> indices) { _verts.AddRange(verts); _indices.AddRange(indices); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            int start = _verts.Count;
            _verts.AddRange(verts);
            for (int i = 0; i < verts.Count; i++) _indices.Add(start + i);
        }
        // Top-left, top-right, bottom-right, bottom-left, in two triangles: Unity's quad order.
        internal void AddQuad(Vector2 topLeft, Vector2 bottomRight, Color32 color)
        {
            int s = _verts.Count;
            AddVert(new Vector3(topLeft.x, topLeft.y), color, new Vector2(0, 1));
            AddVert(new Vector3(bottomRight.x, topLeft.y), color, new Vector2(1, 1));
            AddVert(new Vector3(bottomRight.x, bottomRight.y), color, new Vector2(1, 0));
            AddVert(new Vector3(topLeft.x, bottomRight.y), color, new Vector2(0, 0));
            AddTriangle(s, s + 1, s + 2);
            AddTriangle(s + 2, s + 3, s);
        }
        /// <summary>
        /// Dispose does nothing here; Unity's returns the helper's lists to a pool.
        /// </summary>
        public void Dispose() { }
    }
}
