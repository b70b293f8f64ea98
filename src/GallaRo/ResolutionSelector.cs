/*
 * Picks, from a list of width and height pairs, the one whose aspect ratio is closest to the
 * target's, breaking ties by the largest pixel count.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GallaRo
{
    public class ResolutionSelector
    {
        public int TargetWidth { get; set; }
        public int TargetHeight { get; set; }

        public ResolutionSelector(int targetWidth, int targetHeight)
        {
            TargetWidth = targetWidth;
            TargetHeight = targetHeight;
        }

        public (int Width, int Height) SelectBestResolution(List<(int Width, int Height)> availableResolutions)
        {
            // Example with a 1920x1080 target: 640x480 differs by 0.44, while 1280x720 and
            // 1920x1080 both differ by 0, so 1920x1080 wins on pixels. An empty list makes First
            // throw InvalidOperationException.
            var bestOption = availableResolutions
                .Select(res => new
                {
                    Resolution = res,
                    AspectDifference = Math.Abs((double)res.Width / res.Height - (double)TargetWidth / TargetHeight),
                    TotalPixels = res.Width * res.Height
                })
                .OrderBy(res => res.AspectDifference) // First, prioritize aspect ratio
                .ThenByDescending(res => res.TotalPixels) // Then, prioritize larger resolutions
                .First();

            return (bestOption.Resolution.Width, bestOption.Resolution.Height);
        }
    }
}
