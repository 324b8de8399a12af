// Stand-in for TextMesh Pro (namespace TMPro): text components as plain data with their rich text's
// <link> tags. With no renderer, the text is laid out plainly inside its RectTransform, from the top
// left, each character half the font size wide and lines 1.2 font sizes apart, wrapping at the
// rect's width; FindIntersectingLink finds a link by that layout.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{

    public class TMP_FontAsset : ScriptableObject { }

    public struct TMP_LinkInfo
    {
        public TMP_Text textComponent;
        public int hashCode, linkIdLength, linkTextfirstCharacterIndex, linkTextLength;
        internal string id, linkText;
        public string GetLinkID() { return id; }
    }

    public class TMP_TextInfo
    {
        public TMP_Text textComponent;
        public int characterCount, linkCount, lineCount;
        public TMP_LinkInfo[] linkInfo = new TMP_LinkInfo[0];
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex richTag = new Regex(@"<(/?)([a-zA-Z#][^=>]*)(?:=""?([^"">]*)""?)?>");

        [SerializeField] protected string m_text = "";
        public TMP_FontAsset font;
        public float fontSize = 36f;
        public bool richText = true, enableWordWrapping = true;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

        // The text as shown: rich-text tags removed.
        public string GetParsedText() { return Parse().Item1; }

        /// <summary>
        /// Each read parses the text again and returns a new TMP_TextInfo, unlike TextMesh Pro,
        /// which keeps one TMP_TextInfo per component and fills it when the text mesh is generated.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                var parsed = Parse();
                // lineCount here counts only the '\n' breaks, so wrapped lines are not counted,
                // while TextMesh Pro counts the lines it actually lays out.
                return new TMP_TextInfo
                {
                    textComponent = this, characterCount = parsed.Item1.Length, linkCount = parsed.Item2.Count,
                    linkInfo = parsed.Item2.ToArray(), lineCount = parsed.Item1.Split('\n').Length,
                };
            }
        }

        Tuple<string, List<TMP_LinkInfo>> Parse()
        {
            var shown = new StringBuilder();
            var links = new List<TMP_LinkInfo>();
            int at = 0, open = -1;
            string openId = null;
            if (richText)
                foreach (Match m in richTag.Matches(m_text))
                {
                    shown.Append(m_text, at, m.Index - at);
                    at = m.Index + m.Length;
                    if (m.Groups[2].Value.Trim() != "link") continue;
                    if (m.Groups[1].Value == "") { open = shown.Length; openId = m.Groups[3].Value; }
                    else if (open >= 0)
                    {
                        links.Add(new TMP_LinkInfo
                        {
                            textComponent = this, id = openId, hashCode = openId.GetHashCode(), linkIdLength = openId.Length,
                            linkTextfirstCharacterIndex = open, linkTextLength = shown.Length - open, linkText = shown.ToString(open, shown.Length - open),
                        });
                        open = -1;
                    }
                }
            shown.Append(m_text, at, m_text.Length - at);
            return Tuple.Create(shown.ToString(), links);
        }

        // Where the i-th shown character lies on the screen, by the plain layout.
        internal Rect CharacterScreenRect(int index)
        {
            string shown = GetParsedText();
            Rect r = rectTransform.rect;
            float w = fontSize * 0.5f, h = fontSize * 1.2f;
            int perLine = enableWordWrapping ? Math.Max(1, (int)(r.width / w)) : int.MaxValue;
            int line = 0, col = 0;
            for (int i = 0; i < index && i < shown.Length; i++)
            {
                if (shown[i] == '\n' || col + 1 >= perLine) { line++; col = 0; if (shown[i] == '\n') continue; }
                else col++;
            }
            Vector3 a = rectTransform.TransformPoint(new Vector3(r.xMin + col * w, r.yMax - (line + 1) * h));
            Vector3 b = rectTransform.TransformPoint(new Vector3(r.xMin + (col + 1) * w, r.yMax - line * h));
            var canvas = GetComponentInParent<Canvas>();
            Camera cam = canvas == null ? null : canvas.rootCanvas.CameraFor();
            if (cam != null) { a = cam.WorldToScreenPoint(a); b = cam.WorldToScreenPoint(b); }
            return new Rect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public static class TMP_TextUtilities
    {
        // The index of the link under the screen position, or -1.
        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera)
        {
            // The camera argument is never used here; positions come from the root canvas's
            // camera, whereas TextMesh Pro maps the screen point with the camera it is given.
            var links = text.textInfo.linkInfo;
            for (int i = 0; i < links.Length; i++)
                for (int c = 0; c < links[i].linkTextLength; c++)
                    if (text.CharacterScreenRect(links[i].linkTextfirstCharacterIndex + c).Contains(position)) return i;
            return -1;
        }
    }
}
