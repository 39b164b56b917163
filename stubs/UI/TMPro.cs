// Stand-in for TextMesh Pro's TMP_Text and TextMeshProUGUI: text and style kept, nothing drawn, written for this game's scripts.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [UnityEngine.SerializeField] string m_text = "";
        public virtual string text { get => m_text; set => m_text = value; }
        public float fontSize = 36f;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
