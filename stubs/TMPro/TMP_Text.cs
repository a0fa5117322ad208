// Headless stand-in for TextMesh Pro's TMP_Text base (TMPro): the text and colour of a label.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = string.Empty;

        [SerializeField]
        protected TMP_ColorGradient m_fontColorGradientPreset;

        /// <summary>The text as set, rich-text tags included (null is stored as empty).</summary>
        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? string.Empty; }
        }

        public TMP_ColorGradient colorGradientPreset
        {
            get { return m_fontColorGradientPreset; }
            set { m_fontColorGradientPreset = value; }
        }

        /// <summary>The text without rich-text tags such as &lt;color=#FF0000&gt;.</summary>
        public string GetParsedText()
        {
            string s = m_text ?? string.Empty;
            var sb = new StringBuilder(s.Length);
            int i = 0;
            while (i < s.Length)
            {
                char c = s[i];
                if (c == '<')
                {
                    // Any bracketed run opening with a letter, '#' or '/' then a letter is
                    // removed, so "<foo>x" gives "x", whereas TextMesh Pro keeps tags it does not
                    // know as literal text.
                    int close = s.IndexOf('>', i + 1);
                    if (close > i + 1 && IsTag(s.Substring(i + 1, close - i - 1)))
                    {
                        i = close + 1;
                        continue;
                    }
                }
                sb.Append(c);
                i++;
            }
            return sb.ToString();
        }

        private static bool IsTag(string inner)
        {
            if (inner.Length == 0 || inner.IndexOf('<') >= 0) return false;
            char first = inner[0] == '/' ? (inner.Length > 1 ? inner[1] : ' ') : inner[0];
            return char.IsLetter(first) || first == '#';
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
