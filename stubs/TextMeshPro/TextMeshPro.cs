// Stand-in for TextMeshPro's UI text (TMPro.TextMeshProUGUI; TextMeshPro package, not available here): it holds
// its text and colour and draws nothing.
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : Graphic
    {
        public string text { get; set; } = "";
    }
}
