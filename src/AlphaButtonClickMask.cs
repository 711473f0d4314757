using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lets clicks through where the image is nearly transparent. The sprite texture must be readable
/// for pixel sampling.
/// </summary>
public class AlphaButtonClickMask : MonoBehaviour, ICanvasRaycastFilter
{
    ///Put this component onto a transparent button image! 
    ///Please note that the transparent image has to be inside a button

    protected Image _image;

    public void Start()
    {
        _image = GetComponent<Image>();

        Texture2D tex = _image.sprite.texture;
        bool unreadable = false;

        if (tex != null)
        {
            try
            {
                // GetPixels32 throws on a non-readable texture, so it is called here only to
                // detect that case at start.
                tex.GetPixels32();
            }
            catch (UnityException e)
            {
                Debug.LogError(e.Message);
                unreadable = true;
            }
        }
        else
        {
            unreadable = true;
        }

        if (unreadable)
            Debug.LogError("This script need an Image with a readbale Texture2D to work.");
    }

    /// <summary>
    /// Checks whether the sprite pixel under the screen point is opaque enough to receive the click
    /// </summary>
    /// <param name="sp"> screenPoint </param>
    /// <returns>true if the pixel's alpha is above 0.1</returns>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        Vector2 lp;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_image.rectTransform, sp, eventCamera, out lp);

        // Turns the local point into a fraction of the rect, offset by 1. For example, lp.x = -50
        // on a width of 100 gives 0.5.
        Vector2 percentagePoint = new Vector2(1f + lp.x / _image.rectTransform.rect.width, 1f + lp.y / _image.rectTransform.rect.height);

        Vector2 pp = new Vector2(_image.sprite.rect.x + (percentagePoint.x * _image.sprite.rect.width), _image.sprite.rect.y + (percentagePoint.y * _image.sprite.rect.height));
        // Divides by the full texture size, so atlas sprites sample inside their own region.
        pp.x /= _image.sprite.texture.width;
        pp.y /= _image.sprite.texture.height;

        Color pixel = _image.sprite.texture.GetPixelBilinear(pp.x, pp.y);
        // Alpha above 0.1 takes the click; fainter pixels let it pass through.
        if (pixel.a > .1f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
