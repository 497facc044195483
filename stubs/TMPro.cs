// Stand-in for TextMesh Pro (TMPro): TMP_Text, TextMeshProUGUI and TextMeshPro text components. Plain state holders, nothing is drawn.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
