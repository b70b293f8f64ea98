/*
 * Tests that TorsaFen lists the configured cameras and resolutions, delivers frames between start
 * and stop, and makes a second start block until the running camera's handler returns. Frames
 * arrive on another thread, so each test polls its shared lists or counters through WaitUntil.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using GallaRo;
using Xunit;

namespace ZEUS_CAST.Tests
{
    /// <summary>
    /// TorsaFen over the camera stand-in, with the example webcams.json shipped beside the program.
    /// </summary>
    public class TorsaFenTests
    {
        /// <summary>
        /// Polls every 20 ms for up to five seconds, then checks once more so a condition met at
        /// the deadline still passes.
        /// </summary>
        private static bool WaitUntil(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!done() && DateTime.Now < end)
            {
                Thread.Sleep(20);
            }
            return done();
        }

        [Fact]
        public void ListStartReceiveFramesStop()
        {
            TorsaFen fen = new TorsaFen();
            List<string> cameras = fen.LoadWebCamList();
            Assert.Equal(new[] { "Example USB camera", "Example document camera" }, cameras);

            // Index 1 is the second listed camera; its sizes are compared as "WxH" strings.
            List<CameraResolution> sizes = fen.LoadSupportedResolutions(1);
            Assert.Equal(new[] { "800x600", "1600x1200" }, sizes.ConvertAll(r => r.Width + "x" + r.Height));

            List<Size> frames = new List<Size>();
            Assert.False(fen.IsRunning());
            // Resolution index 1 selects 1600x1200, which the last assertion checks on every
            // frame; the lock guards the list across threads.
            fen.StartWebCam(1, 1, (sender, e) => { lock (frames) frames.Add(e.Frame.Size); });
            Assert.True(fen.IsRunning());
            Assert.True(WaitUntil(() => frames.Count >= 2));

            fen.StopWebCam();
            Assert.True(WaitUntil(() => !fen.IsRunning()));
            // Taking the count and then sleeping shows that no frame arrives after stop reports
            // not running.
            int count = frames.Count;
            Thread.Sleep(200);
            Assert.Equal(count, frames.Count);
            Assert.All(frames.ToArray(), s => Assert.Equal(new Size(1600, 1200), s));
        }

        [Fact]
        public void StartAgain_StopsTheRunningCameraFirst()
        {
            TorsaFen fen = new TorsaFen();
            fen.LoadWebCamList();
            ManualResetEvent inFirst = new ManualResetEvent(false);
            ManualResetEvent release = new ManualResetEvent(false);
            bool firstReturned = false;
            int firstFrames = 0;
            // The handler blocks on release, so the first camera stays inside it.
            fen.StartWebCam(1, 0, (sender, e) =>
            {
                Interlocked.Increment(ref firstFrames);
                inFirst.Set();
                release.WaitOne(2000);
                firstReturned = true;
            });
            Assert.True(inFirst.WaitOne(5000));

            // The first camera is inside its frame handler until released, so a start that waits
            // for it to stop returns only after that handler has returned.
            new Thread(() => { Thread.Sleep(300); release.Set(); }).Start();
            List<Size> frames = new List<Size>();
            fen.StartWebCam(1, 1, (sender, e) => { lock (frames) frames.Add(e.Frame.Size); });
            Assert.True(firstReturned);
            int count = firstFrames;

            Assert.True(WaitUntil(() => frames.Count >= 2));
            // An unchanged firstFrames shows the first camera delivered nothing after the restart.
            Assert.Equal(count, firstFrames);
            Assert.All(frames.ToArray(), s => Assert.Equal(new Size(1600, 1200), s));
            fen.StopWebCam();
            Assert.True(WaitUntil(() => !fen.IsRunning()));
        }
    }
}
