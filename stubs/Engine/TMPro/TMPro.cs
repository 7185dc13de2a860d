// Stand-in for TextMeshPro (TMPro): text components that hold their values and measure their preferred size from the text.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Sizes text without fonts. Tags are stripped, each character counts as half the font size
    /// wide and each line as 1.2 font sizes high, and words wrap at the rect's width.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260,
        Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028
    }

    public class TMP_FontAsset : UnityEngine.Object { }

    public class TMP_TextInfo
    {
        public int characterCount;
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        static readonly Regex tags = new Regex("<[^>]*>");
        string m_text = "";

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font;
        public float fontSize = 36f;
        public bool enableAutoSizing;
        public bool enableWordWrapping = true;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;
        public Vector4 margin;
        public bool isRightToLeftText;
        public int maxVisibleCharacters = 99999;

        public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
        public TMP_TextInfo textInfo { get { return new TMP_TextInfo { characterCount = Plain(m_text).Length }; } }

        public float preferredWidth { get { return GetPreferredValues(m_text).x; } }
        public float preferredHeight { get { return GetPreferredValues(m_text).y; } }
        /// The extents of the laid-out text in local space, centred on the rect.
        public Bounds bounds
        {
            get
            {
                Vector2 p = Measure(m_text);
                float width = WrapWidth > 0f ? Mathf.Min(p.x, WrapWidth) : p.x;
                return new Bounds(Vector3.zero, new Vector3(width, p.y, 0f));
            }
        }
        public Bounds textBounds { get { return bounds; } }

        /// <summary>
        /// Does nothing here, whereas TextMeshPro rebuilds its mesh and text info; the sizes in
        /// this stub are worked out anew on each read instead.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false) { }

        /// Width = longest line's length * fontSize * 0.5, height = lines (wrapped at the rect's width) * fontSize * 1.2, plus margins.
        public Vector2 GetPreferredValues(string text)
        {
            Vector2 p = Measure(text);
            return new Vector2(p.x + margin.x + margin.z, p.y + margin.y + margin.w);
        }

        float WrapWidth
        {
            get
            {
                var rt = rectTransform;
                return !enableWordWrapping || rt == null ? 0f : rt.rect.width - margin.x - margin.z;
            }
        }

        static string Plain(string s) { return tags.Replace(s ?? "", "").Replace("\r", ""); }

        Vector2 Measure(string text)
        {
            string plain = Plain(text);
            if (plain.Length == 0) return Vector2.zero;
            float charWidth = fontSize * 0.5f;
            float wrap = WrapWidth;
            int maxChars = wrap > 0f && charWidth > 0f ? Math.Max(1, (int)Math.Floor(wrap / charWidth)) : int.MaxValue;
            int lines = 0, longest = 0;
            foreach (var line in plain.Split('\n'))
            {
                longest = Math.Max(longest, line.Length);
                lines++;
                int current = 0;
                foreach (var word in line.Split(' '))
                {
                    int next = current == 0 ? word.Length : current + 1 + word.Length;
                    if (current > 0 && next > maxChars) { lines++; current = word.Length; }
                    else current = next;
                    while (current > maxChars) { lines++; current -= maxChars; }
                }
            }
            return new Vector2(longest * charWidth, lines * fontSize * 1.2f);
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
