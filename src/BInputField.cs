using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The name-entry panel. Button 0 is OK and 1 is cancel; both hide the panel and hand the typed
/// text and their index to the listener.
/// </summary>
public class BInputField : MonoBehaviour
{
    public InputField inputField;
    private IBInputFieldListener inputFieldListener;

    public void addInputFieldListener(IBInputFieldListener inputFieldListener)
    {
        this.inputFieldListener = inputFieldListener;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void ButtonClicked(int buttonIndex)
    {
        gameObject.SetActive(false);
        if (inputFieldListener != null)
        {
            inputFieldListener.BInputField_ButtonClicked(inputField.text, buttonIndex);
        }
    }

    public interface IBInputFieldListener
    {
        void BInputField_ButtonClicked(string text, int buttonIndex);
    }
}
