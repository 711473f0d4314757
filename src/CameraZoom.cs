/// <summary>
/// Nests a ZoomType enum with two values, NonZoom and Zoom.
/// </summary>
public class CameraZoom
{
    public enum ZoomType
    {
        NonZoom,
        Zoom
    }
}
