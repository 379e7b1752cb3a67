// Stand-in for TextMeshPro's text components: they hold their text (nothing is drawn).
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// A text label.
    /// </summary>
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";

        public void SetText(string value)
        {
            text = value;
        }
    }

    /// <summary>
    /// A text label of the UI.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
