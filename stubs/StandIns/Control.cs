// The stand-in engine's control API, part two: input fed by the host (pointer press/move/release at a
// screen point, keys), tapping a button or typing into a field by its object's name, and the screen dump that stands in for
// the renderer.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIns
{
    public static partial class Engine
    {
        // Each fed event is taken by one frame, in order; these run that frame.
        public static void Press(float x, float y) { Input.Feed(0, new Vector3(x, y)); Frame(); }
        public static void Move(float x, float y) { Input.Feed(1, new Vector3(x, y)); Frame(); }
        public static void Release(float x, float y) { Input.Feed(2, new Vector3(x, y)); Frame(); }
        public static void Key(KeyCode key) { Input.Feed(3, Vector3.zero, key); Frame(); }

        public static void Drag(Vector2 from, Vector2 to, int steps = 10)
        {
            Press(from.x, from.y);
            for (int i = 1; i <= steps; i++) { var p = Vector2.Lerp(from, to, (float)i / steps); Move(p.x, p.y); }
            // A finger comes to rest on its target before it lifts.
            for (int i = 0; i < 30; i++) Move(to.x, to.y);
            Release(to.x, to.y);
        }

        // A tap at the point: pressed in one frame, released in the next.
        public static void Tap(float x, float y) { Press(x, y); Release(x, y); }

        // Taps the button on the named object as a finger would, if it is active and interactable; whether it did.
        public static bool Tap(string objectName)
        {
            var button = OnActive<Button>(objectName);
            if (button == null || !button.isActiveAndEnabled || !button.IsInteractable()) return false;
            var data = new PointerEventData(EventSystem.current) { position = ScreenCenter(button.gameObject), clickCount = 1, pointerPress = button.gameObject };
            Handlers.Send<IPointerDownHandler>(button.gameObject, h => h.OnPointerDown(data));
            Frame();
            Handlers.Send<IPointerUpHandler>(button.gameObject, h => h.OnPointerUp(data));
            Handlers.Send<IPointerClickHandler>(button.gameObject, h => h.OnPointerClick(data));
            Frame();
            return true;
        }

        // Types the text into the input field on the named object as a player would, if it is active
        // and interactable, then runs a frame; whether it did.
        public static bool Type(string objectName, string text)
        {
            var field = OnActive<InputField>(objectName);
            if (field == null || !field.isActiveAndEnabled || !field.IsInteractable()) return false;
            field.text = text;
            Frame();
            return true;
        }

        // The component on the first active object of that name that has one.
        static T OnActive<T>(string objectName) where T : Component
        {
            return Objects.Where(g => g.name == objectName && g.activeInHierarchy)
                          .Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        // Where the object shows on the screen: its UI rect's centre, or its position through the main camera.
        public static Vector2 ScreenCenter(GameObject go)
        {
            var rt = go.transform as RectTransform;
            if (rt != null && go.GetComponentInParent<Canvas>() != null) return rt.ScreenRect().center;
            var cam = Camera.main;
            return cam == null ? (Vector2)go.transform.position : (Vector2)cam.WorldToScreenPoint(go.transform.position);
        }

        // Where a <link> of a TextMesh Pro text shows (its first character's centre), for a tap on it.
        public static Vector2? LinkPoint(GameObject textObject, string linkId)
        {
            var text = textObject.GetComponent<TMP_Text>();
            if (text == null) return null;
            foreach (var link in text.textInfo.linkInfo)
                if (link.GetLinkID() == linkId) return text.CharacterScreenRect(link.linkTextfirstCharacterIndex).center;
            return null;
        }

        // The screen as the renderer would show it, one line each in drawing order: texts with their
        // object's name, buttons (and whether they can be pressed), sprites with their screen rect.
        public static string Dump()
        {
            var sb = new StringBuilder();
            Func<Rect, string> at = r => string.Format(CultureInfo.InvariantCulture, "[{0:0},{1:0} {2:0}x{3:0}]", r.x, r.y, r.width, r.height);
            foreach (var g in Graphic.InDrawOrder().Where(g => g.Visible))
            {
                var go = g.gameObject;
                if (g is Text) sb.AppendLine("text   " + go.name + " \"" + ((Text)g).text.Replace("\n", "\\n") + "\" " + at(g.rectTransform.ScreenRect()));
                else if (g is TMP_Text) sb.AppendLine("text   " + go.name + " \"" + ((TMP_Text)g).GetParsedText().Replace("\n", "\\n") + "\" " + at(g.rectTransform.ScreenRect()));
                else if (g is Image && ((Image)g).sprite != null) sb.AppendLine("image  " + go.name + " " + ((Image)g).sprite.name + " " + at(g.rectTransform.ScreenRect()));
                else if (g is RawImage && ((RawImage)g).texture != null) sb.AppendLine("image  " + go.name + " " + ((RawImage)g).texture.name + " " + at(g.rectTransform.ScreenRect()));
                var b = go.GetComponent<Button>();
                if (b != null && b.isActiveAndEnabled && (b.targetGraphic != null ? b.targetGraphic : go.GetComponent<Graphic>()) == g)
                    sb.AppendLine("button " + go.name + (b.IsInteractable() ? "" : " (not interactable)"));
            }
            var cam = Camera.main;
            foreach (var r in All.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<SpriteRenderer>())
                                 .Where(r => r != null && r.enabled && r.sprite != null && r.color.a > 0)
                                 .OrderBy(r => r.sortingOrder))
            {
                var bounds = r.bounds;
                Vector3 a = cam == null ? bounds.min : cam.WorldToScreenPoint(bounds.min), c = cam == null ? bounds.max : cam.WorldToScreenPoint(bounds.max);
                sb.AppendLine("sprite " + r.gameObject.name + " " + r.sprite.name + " " + at(new Rect(a.x, a.y, c.x - a.x, c.y - a.y)));
            }
            return sb.ToString();
        }

        // The texts on the screen by their objects' names (the first of each name).
        public static Dictionary<string, string> Texts()
        {
            var texts = new Dictionary<string, string>();
            foreach (var g in Graphic.InDrawOrder().Where(g => g.Visible))
            {
                string t = g is Text ? ((Text)g).text : g is TMP_Text ? ((TMP_Text)g).GetParsedText() : null;
                if (t != null && !texts.ContainsKey(g.gameObject.name)) texts[g.gameObject.name] = t;
            }
            return texts;
        }
    }
}
