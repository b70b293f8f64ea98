// Stand-in for the capture device of the AForge.Video.DirectShow library, which no registry here
// serves and which needs DirectShow. It is not that library: a camera of webcams.json offers the
// frame sizes listed there, and Start() runs a thread that paints frames of the chosen size, their
// content computed from the frame number, about 25 a second. Only the members GallaRo.TorsaFen
// uses are here.

using System;
using System.Drawing;
using System.Threading;

namespace AForge.Video.DirectShow
{
    public class VideoCapabilities
    {
        internal VideoCapabilities(Size frameSize)
        {
            FrameSize = frameSize;
        }

        public Size FrameSize { get; private set; }
    }

    public class VideoCaptureDevice
    {
        private const int FrameInterval = 40;

        private readonly VideoCapabilities[] capabilities;
        private Thread thread;
        private ManualResetEvent stopEvent;
        private Size frameSize;

        /// <summary>
        /// A moniker that names no camera of the table gives a device with no capabilities.
        /// </summary>
        public VideoCaptureDevice(string deviceMoniker)
        {
            CameraTable.Camera camera = CameraTable.Find(deviceMoniker);
            int count = camera == null ? 0 : camera.Sizes.Count;
            capabilities = new VideoCapabilities[count];
            for (int i = 0; i < count; i++)
            {
                capabilities[i] = new VideoCapabilities(new Size(camera.Sizes[i].Width, camera.Sizes[i].Height));
            }
        }

        public event NewFrameEventHandler NewFrame;

        /// <summary>
        /// The frame sizes the camera offers, in table order.
        /// </summary>
        public VideoCapabilities[] VideoCapabilities
        {
            get { return capabilities; }
        }

        /// <summary>
        /// The size Start uses; when unset, the first one the camera offers.
        /// </summary>
        public VideoCapabilities VideoResolution { get; set; }

        public bool IsRunning
        {
            get
            {
                Thread t = thread;
                return t != null && t.IsAlive;
            }
        }

        public void Start()
        {
            if (IsRunning)
            {
                return;
            }
            frameSize = VideoResolution != null ? VideoResolution.FrameSize : capabilities[0].FrameSize;
            stopEvent = new ManualResetEvent(false);
            thread = new Thread(WorkerThread);
            thread.Name = "VideoCaptureDevice";
            thread.IsBackground = true;
            thread.Start();
        }

        public void SignalToStop()
        {
            if (thread != null)
            {
                stopEvent.Set();
            }
        }

        public void WaitForStop()
        {
            Thread t = thread;
            if (t != null)
            {
                t.Join();
            }
        }

        private void WorkerThread()
        {
            ManualResetEvent stop = stopEvent;
            Size size = frameSize;
            int barWidth = Math.Max(1, size.Width / 16);
            for (int number = 0; !stop.WaitOne(FrameInterval); number++)
            {
                using (Bitmap frame = new Bitmap(size.Width, size.Height))
                {
                    using (Graphics g = Graphics.FromImage(frame))
                    {
                        // The colour and the position of the bar follow the frame number.
                        g.Clear(Color.FromArgb(number * 3 % 256, number * 5 % 256, number * 7 % 256));
                        g.FillRectangle(Brushes.White, number * barWidth % size.Width, 0, barWidth, size.Height);
                    }
                    NewFrameEventHandler handler = NewFrame;
                    if (handler != null)
                    {
                        handler(this, new NewFrameEventArgs(frame));
                    }
                }
            }
        }
    }
}
