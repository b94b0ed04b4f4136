using UnityEngine;

namespace EvmeTo
{
    /// <summary>
    /// A button on a collider: pressed and released on it, it tells its listener its index.
    /// </summary>
    public class PKButton : MonoBehaviour
    {
        public int buttonIndex;
        private IPKButtonListener pkButtonListener;

        public void addPKButtonListener(IPKButtonListener pkButtonListener)
        {
            this.pkButtonListener = pkButtonListener;
        }

        void OnMouseUpAsButton()
        {
            if (pkButtonListener != null)
            {
                pkButtonListener.PKButton_Clicked(buttonIndex);
            }
        }

        public interface IPKButtonListener
        {
            void PKButton_Clicked(int buttonIndex);
        }
    }
}
