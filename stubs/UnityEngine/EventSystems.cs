// Stand-in for UnityEngine.EventSystems: the pointer events of the engine's event system. Each frame
// the stand-in's frame loop (StandIns.Engine) hands the fed pointer to EventSystem.Process, which finds
// the topmost UI graphic under it (by its RectTransform's screen rect, CanvasGroups and canvas order)
// or, through a camera's PhysicsRaycaster, the nearest collider, and sends down/up/click and, while
// the pointer is held, enter/exit to the handlers there and in their parents, as the engine does. A
// lifted finger leaves what it was over (exit, as the touch input module sends on touch-up) once the
// game's scripts have seen the release in that frame: they take it at the next Process. A pointer held
// and moved past the drag threshold begins a drag on the first drag handler up from where it was
// pressed, which then gets each move; a drag cancels the press of another object (no click).
using System;
using System.Collections.Generic;
using System.Linq;
using StandIns;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { currentInputModule = null; }
        public BaseInputModule currentInputModule { get; private set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
    }

    public abstract class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule { }
    public abstract class BaseRaycaster : UIBehaviour { }
    public class PhysicsRaycaster : BaseRaycaster { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public int pixelDragThreshold { get; set; } = 10;

        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (currentSelectedGameObject == selected) return;
            var data = new BaseEventData(this);
            Handlers.Send<IDeselectHandler>(currentSelectedGameObject, h => h.OnDeselect(data));
            currentSelectedGameObject = selected;
            Handlers.Send<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        // ---- the stand-in's pointer processing ----

        static PointerEventData pointer, lifted;

        internal static void Reset() { pointer = null; lifted = null; current = null; }

        // The topmost UI graphic that takes raycasts at the point, else the nearest collider seen by a
        // camera that has a PhysicsRaycaster.
        internal static RaycastResult Raycast(Vector2 point)
        {
            var ui = Graphic.RaycastTargets().LastOrDefault(g => g.rectTransform.ScreenRect().Contains(point));
            if (ui != null) return new RaycastResult { gameObject = ui.gameObject, screenPosition = point };
            foreach (var cam in Engine.Cameras().Reverse())
            {
                if (cam.GetComponent<PhysicsRaycaster>() == null || !cam.GetComponent<PhysicsRaycaster>().isActiveAndEnabled) continue;
                var hit = Physics.RaycastCollider(cam.ScreenPointToRay(point), cam.farClipPlane);
                if (hit != null) return new RaycastResult { gameObject = hit.gameObject, screenPosition = point };
            }
            return default(RaycastResult);
        }

        internal static void Process()
        {
            if (lifted != null) { Hover(lifted, null); lifted = null; }
            bool down = Input.GetMouseButtonDown(0), up = Input.GetMouseButtonUp(0), held = Input.GetMouseButton(0);
            if (!down && !up && !held) return;
            Vector2 point = Input.mousePosition;
            if (down) pointer = new PointerEventData(current) { pressPosition = point, position = point };
            if (pointer == null) return;
            pointer.delta = point - pointer.position;
            pointer.position = point;
            var hit = Raycast(point);
            pointer.pointerCurrentRaycast = hit;
            var data = pointer;

            if (down)
            {
                data.eligibleForClick = true;
                data.pointerPressRaycast = hit;
                data.rawPointerPress = hit.gameObject;
                Hover(data, hit.gameObject);
                var pressed = Handlers.SendUp<IPointerDownHandler>(hit.gameObject, h => h.OnPointerDown(data));
                data.pointerPress = pressed ?? Handlers.Find<IPointerClickHandler>(hit.gameObject);
                data.pointerDrag = Handlers.Find<IDragHandler>(hit.gameObject);
                if (current != null && data.pointerPress != current.currentSelectedGameObject) current.SetSelectedGameObject(null);
            }
            else if (held)
            {
                Hover(data, hit.gameObject);
                Drag(data);
            }

            if (up)
            {
                Handlers.Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                var clickTarget = Handlers.Find<IPointerClickHandler>(hit.gameObject);
                if (data.pointerPress != null && data.pointerPress == clickTarget && data.eligibleForClick)
                {
                    data.clickCount = 1;
                    Handlers.Send<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
                }
                lifted = data;
                pointer = null;
            }
        }

        // A held pointer that moved: past the threshold it begins a drag, which takes the press from
        // another object, then each move goes to the drag handler.
        static void Drag(PointerEventData data)
        {
            if (data.pointerDrag == null || data.delta == Vector2.zero) return;
            int threshold = current != null ? current.pixelDragThreshold : 10;
            if (!data.dragging && (data.position - data.pressPosition).sqrMagnitude >= threshold * threshold)
            {
                Handlers.Send<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                data.dragging = true;
            }
            if (!data.dragging) return;
            if (data.pointerPress != data.pointerDrag)
            {
                Handlers.Send<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                data.eligibleForClick = false;
                data.pointerPress = null;
                data.rawPointerPress = null;
            }
            Handlers.Send<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
        }

        // Exit from the objects no longer under the pointer, enter into the new ones, parents included.
        static void Hover(PointerEventData data, GameObject target)
        {
            var now = new List<GameObject>();
            for (var t = target == null ? null : target.transform; t != null; t = t.parent) now.Add(t.gameObject);
            foreach (var g in data.hovered.ToArray())
                if (!now.Contains(g)) { data.hovered.Remove(g); Handlers.Send<IPointerExitHandler>(g, h => h.OnPointerExit(data)); }
            data.pointerEnter = target;
            for (int i = now.Count - 1; i >= 0; i--)
                if (!data.hovered.Contains(now[i])) { data.hovered.Add(now[i]); Handlers.Send<IPointerEnterHandler>(now[i], h => h.OnPointerEnter(data)); }
        }
    }

    internal static class Handlers
    {
        static IEnumerable<T> On<T>(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return Enumerable.Empty<T>();
            return go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour) || ((Behaviour)c).isActiveAndEnabled)).Cast<T>();
        }

        // Sends to the handlers on the object; whether there were any.
        internal static bool Send<T>(GameObject go, Action<T> send)
        {
            bool any = false;
            foreach (var h in On<T>(go).ToArray())
            {
                any = true;
                try { send(h); }
                catch (Exception e) { Engine.LogException(e); }
            }
            return any;
        }

        internal static GameObject Find<T>(GameObject go)
        {
            for (var t = go == null ? null : go.transform; t != null; t = t.parent)
                if (On<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        // Sends to the first object from this one up its parents that handles it; that object.
        internal static GameObject SendUp<T>(GameObject go, Action<T> send)
        {
            var target = Find<T>(go);
            if (target != null) Send(target, send);
            return target;
        }
    }
}
