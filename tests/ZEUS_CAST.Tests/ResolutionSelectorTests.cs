/*
 * Checks ResolutionSelector's choice: the size whose aspect ratio is nearest the target's, with
 * ties going to the most pixels, and an exception on an empty list.
 */
using System;
using System.Collections.Generic;
using GallaRo;
using Xunit;

namespace ZEUS_CAST.Tests
{
    public class ResolutionSelectorTests
    {
        [Fact]
        public void Select_NearestAspectRatio_ThenMostPixels()
        {
            ResolutionSelector selector = new ResolutionSelector(480, 480);
            List<(int Width, int Height)> sizes = new List<(int Width, int Height)> { (1920, 1080), (640, 640), (960, 960), (800, 600) };
            // For 480x480, both 640x640 and 960x960 are 1:1 and 960x960 has more pixels; for
            // 1024x768, only 800x600 shares 4:3.
            Assert.Equal((960, 960), selector.SelectBestResolution(sizes));
            Assert.Equal((800, 600), new ResolutionSelector(1024, 768).SelectBestResolution(sizes));
        }

        [Fact]
        public void Select_EmptyList_Throws()
        {
            Assert.Throws<InvalidOperationException>(() => new ResolutionSelector(480, 480).SelectBestResolution(new List<(int Width, int Height)>()));
        }
    }
}
