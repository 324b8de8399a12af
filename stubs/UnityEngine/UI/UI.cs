// Stand-in for UnityEngine.UI: the UI components as plain data (nothing is drawn): graphics with their
// colour, sprite, texture or text; Button whose click (by the event system or a tap through
// StandIns.Engine.Tap) invokes onClick when active and interactable; ScrollRect, whose content follows
// a drag that starts on it; GridLayoutGroup, which places its active children in a grid; InputField,
// ContentSizeFitter and CanvasScaler, which sets its canvas's scale factor as the engine computes it.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIns;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }
        public virtual Texture mainTexture { get { return null; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = m_Color; c.a = alpha; m_Color = c; }
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { m_Color = targetColor; }
        public virtual void SetAllDirty() { }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        // Whether it is seen: active and enabled, and no CanvasGroup above it fades it out entirely.
        internal bool Visible
        {
            get
            {
                if (!isActiveAndEnabled || GetComponentInParent<Canvas>() == null || !GetComponentInParent<Canvas>().isActiveAndEnabled) return false;
                float alpha = 1f;
                foreach (var g in GetComponentsInParent<CanvasGroup>()) { alpha *= g.alpha; if (g.ignoreParentGroups) break; }
                return alpha > 0f;
            }
        }

        internal bool BlocksRaycasts
        {
            get
            {
                foreach (var g in GetComponentsInParent<CanvasGroup>()) { if (!g.blocksRaycasts) return false; if (g.ignoreParentGroups) break; }
                return true;
            }
        }

        // The active graphics in drawing order (the last one is on top): root canvases by camera/overlay
        // and sorting order, then the hierarchy order under each.
        internal static IEnumerable<Graphic> InDrawOrder()
        {
            var canvases = Engine.All.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Canvas>())
                                 .Where(c => c != null && c.isRootCanvas && c.isActiveAndEnabled)
                                 .Select((c, i) => new { c, i })
                                 .OrderBy(x => x.c.renderMode == RenderMode.ScreenSpaceOverlay ? 1 : 0).ThenBy(x => x.c.sortingOrder).ThenBy(x => x.i)
                                 .Select(x => x.c);
            foreach (var canvas in canvases)
                foreach (var g in canvas.GetComponentsInChildren<Graphic>())
                    if (g.isActiveAndEnabled) yield return g;
        }

        internal static IEnumerable<Graphic> RaycastTargets()
        {
            return InDrawOrder().Where(g => g.raycastTarget && g.BlocksRaycasts);
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable { get; set; } = true;
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField] Sprite m_Sprite;
        public Sprite overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public bool fillClockwise = true, preserveAspect;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public override Texture mainTexture { get { return m_Sprite == null ? null : m_Sprite.texture; } }

        public void SetNativeSize()
        {
            var s = overrideSprite ?? m_Sprite;
            if (s == null) return;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public override Texture mainTexture { get { return m_Texture; } }
        public void SetNativeSize() { if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height); }
    }

    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public Font font;
        public int fontSize = 14;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public float lineSpacing = 1f;
        public bool supportRichText = true, resizeTextForBestFit, alignByGeometry;
        public int resizeTextMinSize = 10, resizeTextMaxSize = 40;
        public HorizontalWrapMode horizontalOverflow;
        public VerticalWrapMode verticalOverflow;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        // A plain layout: each character half the font size wide, lines 1.2 font sizes apart.
        public float preferredWidth { get { return m_Text.Split('\n').Max(l => l.Length) * fontSize * 0.5f; } }
        public float preferredHeight { get { return m_Text.Split('\n').Length * fontSize * 1.2f * lineSpacing; } }
    }

    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, selectedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    normalColor = Color.white, highlightedColor = new Color32(245, 245, 245, 255), pressedColor = new Color32(200, 200, 200, 255),
                    selectedColor = new Color32(245, 245, 245, 255), disabledColor = new Color32(200, 200, 200, 128), colorMultiplier = 1f, fadeDuration = 0.1f
                };
            }
        }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        [SerializeField] bool m_Interactable = true;
        public Transition transition = Transition.ColorTint;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic;
        internal bool pressed;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        // Interactable itself and not switched off by a CanvasGroup above it.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            foreach (var g in GetComponentsInParent<CanvasGroup>()) { if (!g.interactable) return false; if (g.ignoreParentGroups) break; }
            return true;
        }

        public virtual void Select() { if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject); }
        public virtual void OnPointerDown(PointerEventData eventData) { pressed = IsInteractable(); }
        public virtual void OnPointerUp(PointerEventData eventData) { pressed = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public RectTransform content, viewport;
        public bool horizontal = true, vertical = true, inertia = true;
        public MovementType movementType = MovementType.Elastic;
        public float scrollSensitivity = 1f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity { get; set; }
        Vector2 position = new Vector2(0, 1);

        public Vector2 normalizedPosition
        {
            get { return position; }
            set { if (value == position) return; position = value; onValueChanged.Invoke(value); }
        }
        public float horizontalNormalizedPosition { get { return position.x; } set { normalizedPosition = new Vector2(value, position.y); } }
        public float verticalNormalizedPosition { get { return position.y; } set { normalizedPosition = new Vector2(position.x, value); } }
        public void StopMovement() { velocity = Vector2.zero; }

        // A drag moves the content with the finger along the axes it scrolls. Unless Unrestricted, the
        // content is kept covering the view (a smaller one where its pivot puts it), where the engine's
        // Elastic movement also brings it back once the finger rests; there is no inertia.
        Vector2 dragStart, contentStart;

        RectTransform ViewRect { get { return viewport != null ? viewport : (RectTransform)transform; } }

        // The pointer in the view's units (the content's parent's, as in the engine).
        Vector2 Cursor(Vector2 screen)
        {
            var canvas = GetComponentInParent<Canvas>();
            var cam = canvas == null ? null : canvas.rootCanvas.CameraFor();
            return ViewRect.InverseTransformPoint(cam == null ? (Vector3)screen : cam.ScreenToWorldPoint(screen));
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            dragStart = Cursor(eventData.position);
            contentStart = content.anchoredPosition;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || content == null) return;
            var at = contentStart + Cursor(eventData.position) - dragStart;
            if (!horizontal) at.x = content.anchoredPosition.x;
            if (!vertical) at.y = content.anchoredPosition.y;
            if (movementType != MovementType.Unrestricted)
            {
                var corners = new Vector3[4];
                content.GetWorldCorners(corners);
                Rect view = ViewRect.rect;
                Vector2 min = ViewRect.InverseTransformPoint(corners[0]), max = ViewRect.InverseTransformPoint(corners[2]);
                for (int axis = 0; axis < 2; axis++)
                {
                    float move = at[axis] - content.anchoredPosition[axis], excess = view.size[axis] - (max[axis] - min[axis]);
                    if (excess > 0) { min[axis] -= excess * content.pivot[axis]; max[axis] += excess * (1 - content.pivot[axis]); }
                    if (max[axis] + move < view.max[axis]) at[axis] += view.max[axis] - (max[axis] + move);
                    else if (min[axis] + move > view.min[axis]) at[axis] += view.min[axis] - (min[axis] + move);
                }
            }
            content.anchoredPosition = at;
        }
    }

    // Places the active children in cells from the top left, in sibling order, row by row, as the
    // engine's layout pass does before the frame is drawn.
    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;

        void LateUpdate()
        {
            var cells = transform.children.Where(c => c.gameObject.activeSelf).OfType<RectTransform>().ToArray();
            int columns = constraint == Constraint.FixedColumnCount ? constraintCount
                        : constraint == Constraint.FixedRowCount ? Mathf.CeilToInt(cells.Length / (float)constraintCount)
                        : Mathf.Max(1, Mathf.FloorToInt((((RectTransform)transform).rect.width + spacing.x + 0.001f) / (cellSize.x + spacing.x)));
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, i % columns * (cellSize.x + spacing.x), cellSize.x);
                cells[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, i / columns * (cellSize.y + spacing.y), cellSize.y);
            }
        }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public Text textComponent;
        public Graphic placeholder;
        public int characterLimit;
        public ContentType contentType;
        public SubmitEvent onEndEdit = new SubmitEvent();
        public OnChangeEvent onValueChanged = new OnChangeEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
                if (value == m_Text) return;
                m_Text = value;
                if (textComponent != null) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        public FitMode horizontalFit, verticalFit;

        // Sizes its rect to its text's preferred size, as the layout system would.
        void LateUpdate()
        {
            var text = GetComponent<Text>();
            if (text == null) return;
            var rt = (RectTransform)transform;
            if (horizontalFit == FitMode.PreferredSize) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, text.preferredWidth);
            if (verticalFit == FitMode.PreferredSize) rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, text.preferredHeight);
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
        public float referencePixelsPerUnit = 100f;
        [SerializeField] float m_ScaleFactor = 1f;

        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }

        // The canvas's scale factor for this screen.
        internal float ScaleFor(int width, int height)
        {
            if (uiScaleMode != ScaleMode.ScaleWithScreenSize) return m_ScaleFactor;
            float lw = (float)Math.Log(width / referenceResolution.x, 2), lh = (float)Math.Log(height / referenceResolution.y, 2);
            switch (screenMatchMode)
            {
                case ScreenMatchMode.Expand: return Math.Min(width / referenceResolution.x, height / referenceResolution.y);
                case ScreenMatchMode.Shrink: return Math.Max(width / referenceResolution.x, height / referenceResolution.y);
                default: return (float)Math.Pow(2, lw + (lh - lw) * matchWidthOrHeight);
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects { None, TwoD, ThreeD, All }
        public bool ignoreReversedGraphics = true;
        public BlockingObjects blockingObjects;
    }

    public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public int fontSize { get; set; } = 16;
        public bool dynamic { get { return true; } }
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public bool HasCharacter(char c) { return true; }
    }
}
