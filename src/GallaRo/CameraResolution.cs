namespace GallaRo
{
    /// <summary>
    /// One frame size a camera offers, in pixels.
    /// </summary>
    public class CameraResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public CameraResolution(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
