using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tab button that shows the highlighted or the plain sprite.
/// </summary>
public class btnHigSprite : MonoBehaviour
{
    public Sprite sprHig;
    public Sprite sprNormal;

    public void changeSpr(bool isHig)
    {
        GetComponent<Image>().sprite = isHig ? sprHig : sprNormal;
    }
}
