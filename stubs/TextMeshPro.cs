// Stand-in for TextMeshPro (TMPro), which can't be had here: a text that is only held, not drawn.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; }
    }
}
