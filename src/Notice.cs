/*
 * Spawns a notice from the "Notice" resource prefab through show; its close button destroys that
 * instance, whatever index it reports.
 */
using EvmeTo;
using UnityEngine;
public class Notice : MonoBehaviour, PKButton.IPKButtonListener
{
    public PKButton closeButton;

    void Start()
    {
        closeButton.addPKButtonListener(this);
    }

    public static void show()
    {
        Instantiate(Resources.Load<GameObject>("Notice"));
    }

    public void PKButton_Clicked(int buttonIndex)
    {
        Destroy(gameObject);
    }
}
