// Stand-in for UnityEngine.RectTransform and Canvas: a UI rectangle laid out from its parent's rect by
// anchors, pivot, size and anchored position. A root Canvas fills the screen (divided by its scale
// factor), so an overlay canvas's world coordinates are screen pixels.

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public enum Edge { Left, Right, Top, Bottom }

        /// <summary>
        /// anchorMin, anchorMax, pivot and sizeDelta are plain fields here, where Unity has
        /// properties, so assigning one only stores the value and marks nothing as changed.
        /// </summary>
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector3 anchoredPosition3D;

        public Vector2 anchoredPosition { get { return anchoredPosition3D; } set { anchoredPosition3D = new Vector3(value.x, value.y, anchoredPosition3D.z); } }

        Canvas RootCanvas
        {
            get
            {
                var c = gameObjectRef == null ? null : gameObjectRef.GetComponent<Canvas>();
                return c != null && c.isRootCanvas ? c : null;
            }
        }

        Vector2 ParentSize
        {
            get { var p = parentRef as RectTransform; return p != null ? p.rect.size : new Vector2(Screen.width, Screen.height); }
        }

        public Rect rect
        {
            get
            {
                Vector2 size;
                var canvas = RootCanvas;
                if (canvas != null && canvas.renderMode != RenderMode.WorldSpace)
                    size = new Vector2(Screen.width, Screen.height) / canvas.scaleFactor;
                else
                {
                    Vector2 ps = ParentSize;
                    size = new Vector2(ps.x * (anchorMax.x - anchorMin.x), ps.y * (anchorMax.y - anchorMin.y)) + sizeDelta;
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        Vector3 AnchorReference
        {
            get
            {
                var p = parentRef as RectTransform;
                if (p == null) return Vector3.zero;
                Rect pr = p.rect;
                return new Vector3(pr.x + pr.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x),
                                   pr.y + pr.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y), 0);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                var canvas = RootCanvas;
                if (canvas != null && canvas.renderMode != RenderMode.WorldSpace)
                {
                    Camera cam = canvas.CameraFor();
                    return cam == null ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0)
                                       : cam.transform.position + cam.transform.forward * canvas.planeDistance;
                }
                return AnchorReference + anchoredPosition3D;
            }
            set { anchoredPosition3D = value - AnchorReference; hasChanged = true; }
        }

        internal override Vector3 LocalScaleSeen
        {
            get
            {
                var canvas = RootCanvas;
                if (canvas == null || canvas.renderMode == RenderMode.WorldSpace) return localScale;
                Camera cam = canvas.CameraFor();
                return Vector3.one * canvas.scaleFactor * (cam == null ? 1f : cam.orthographicSize * 2f / Screen.height);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize;
            int i = (int)axis;
            var sd = sizeDelta;
            sd[i] = size - ps[i] * (anchorMax[i] - anchorMin[i]);
            sizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            var a = anchorMin; a[axis] = end ? 1 : 0; anchorMin = a;
            a = anchorMax; a[axis] = end ? 1 : 0; anchorMax = a;
            var sd = sizeDelta; sd[axis] = size; sizeDelta = sd;
            var ap = anchoredPosition; ap[axis] = end ? -inset - size * (1 - pivot[axis]) : inset + size * pivot[axis]; anchoredPosition = ap;
        }

        // Corners in world space: bottom-left, top-left, top-right, bottom-right.
        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        // Where this rectangle lies on the screen (pixels, origin bottom-left), through its canvas's camera.
        public Rect ScreenRect()
        {
            var corners = new Vector3[4];
            GetWorldCorners(corners);
            var canvas = gameObjectRef.GetComponentInParent<Canvas>();
            Camera cam = canvas == null ? null : canvas.rootCanvas.CameraFor();
            if (cam != null) for (int i = 0; i < 4; i++) corners[i] = cam.WorldToScreenPoint(corners[i]);
            Vector3 min = Vector3.Min(corners[0], corners[2]), max = Vector3.Max(corners[0], corners[2]);
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public float planeDistance = 100;
        public int sortingOrder;
        float scale = 1f;

        // A CanvasScaler beside it sets the factor for the screen, as it does in the engine.
        public float scaleFactor
        {
            get { var scaler = GetComponent<UI.CanvasScaler>(); return scaler != null && isRootCanvas ? scaler.ScaleFor(Screen.width, Screen.height) : scale; }
            set { scale = value; }
        }
        public bool isRootCanvas
        {
            get { var p = transform.parent; return p == null || p.GetComponentInParent<Canvas>() == null; }
        }
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null) root = c; }
                return root;
            }
        }
        // The camera that shows this canvas: none for an overlay (its world units are screen pixels).
        internal Camera CameraFor()
        {
            if (renderMode == RenderMode.ScreenSpaceOverlay) return null;
            return worldCamera != null ? worldCamera : renderMode == RenderMode.WorldSpace ? Camera.main : null;
        }
    }
}
