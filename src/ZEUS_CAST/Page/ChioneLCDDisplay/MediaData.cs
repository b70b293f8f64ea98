using System;
using System.Windows.Media;

namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    /// <summary>
    /// A background picture's thumbnail, filled in once it has been decoded.
    /// </summary>
    public class ImageData
    {
        public bool IsDataLoaded;
        public ImageSource Thumbnail;
        /// <summary>Thumbnail width and height in pixels.</summary>
        public (int, int) Dimensions;
    }

    /// <summary>
    /// A background clip's first-second frame and facts, filled in by DataTheme.LoadVideosFile.
    /// </summary>
    public class VideoData
    {
        public bool IsDataLoaded;
        public ImageSource Thumbnail;
        /// <summary>Frame width and height in pixels.</summary>
        public (int, int) Dimensions;
        public TimeSpan Duration;
    }
}
