/*
 * Fits the camera viewport to a 9:16 portrait area, adding bars top and bottom on taller screens
 * and left and right on wider ones.
 */
using UnityEngine;

public class ControllingCameraAspectScript : MonoBehaviour
{
    void Start()
    {
        float targetaspect = 0.5625f; //9/16

        float windowaspect = (float)Screen.width / Screen.height;
        // For 1080 x 2340 this is 0.4615 / 0.5625 = 0.82, so the viewport is 82% high starting at
        // y 0.09; for 1536 x 2048 it is 1.333, giving width 0.75 at x 0.125.
        float scaleheight = windowaspect / targetaspect;


        Camera camera = GetComponent<Camera>();

        if (scaleheight < 1.0f)
        {
            Rect rect = camera.rect;

            rect.width = 1.0f;
            rect.height = scaleheight;
            rect.x = 0;
            rect.y = (1.0f - scaleheight) / 2.0f;

            camera.rect = rect;
        }
        else
        {
            float scalewidth = 1.0f / scaleheight;

            Rect rect = camera.rect;

            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;

            camera.rect = rect;
        }
    }
}
