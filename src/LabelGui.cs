using UnityEngine;
using UnityEngine.UI;

namespace EvmeTo
{
    /// <summary>
    /// A floating label: setText keeps the text and Build shows it.
    /// </summary>
    public class LabelGui : MonoBehaviour
    {
        public Text label;
        private string text;

        public void setText(string text)
        {
            this.text = text;
        }

        public void Build()
        {
            label.text = text;
        }
    }
}
