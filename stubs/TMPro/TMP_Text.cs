// Stand-in for TextMeshPro (TMPro): TMP_Text and TextMeshProUGUI holding a plain string.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = "";

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }

        public void SetText(string parText) { text = parText; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
