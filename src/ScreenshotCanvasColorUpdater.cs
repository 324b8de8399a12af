/*
 * Recolours the serialized grid background image with the colour the caller passes in.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotCanvasColorUpdater : MonoBehaviour
{
    [SerializeField]
    private Image _gridBackground;

    public void SetBackgroundColor(Color32 backgroundColor)
    {
        _gridBackground.color = backgroundColor;
    }
}
