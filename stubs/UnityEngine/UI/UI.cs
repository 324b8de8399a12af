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
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }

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

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        public Sprite overrideSprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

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
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public int fontSize = 14;
        public float lineSpacing = 1f;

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
        [SerializeField] bool m_Interactable = true;
        public ColorBlock colors = ColorBlock.defaultColorBlock;
        public Graphic targetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }

        // Interactable itself and not switched off by a CanvasGroup above it.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            foreach (var g in GetComponentsInParent<CanvasGroup>()) { if (!g.interactable) return false; if (g.ignoreParentGroups) break; }
            return true;
        }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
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
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        public float horizontalNormalizedPosition { get; set; }

        // A drag moves the content with the finger along the axes it scrolls; the content is kept
        // covering the view (a smaller one where its pivot puts it), where the engine's elastic
        // movement also brings it back once the finger rests; there is no inertia.
        Vector2 dragStart, contentStart;

        RectTransform ViewRect { get { return (RectTransform)transform; } }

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
            content.anchoredPosition = at;
        }
    }

    // Places the active children in cells from the top left, in sibling order, row by row, as the
    // engine's layout pass does before the frame is drawn; with a fixed column count, the constraint
    // the game's prefabs set.
    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        public enum Constraint { FixedColumnCount }

        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;

        void LateUpdate()
        {
            var cells = transform.children.Where(c => c.gameObject.activeSelf).OfType<RectTransform>().ToArray();
            int columns = constraintCount;
            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, i % columns * (cellSize.x + spacing.x), cellSize.x);
                cells[i].SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, i / columns * (cellSize.y + spacing.y), cellSize.y);
            }
        }
    }

    public class InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public Text textComponent;
        public int characterLimit;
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
        public enum FitMode { Unconstrained, PreferredSize = 2 }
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

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode;
        public float matchWidthOrHeight;
        [SerializeField] float m_ScaleFactor = 1f;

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
    public class GraphicRaycaster : BaseRaycaster { }
}

namespace UnityEngine
{
    public enum FontStyle { Normal }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }

    public sealed class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }
}
