// Stands in for the TextMeshPro text asset. A plain stand-in written for this project from its callers.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text;
    }
}
