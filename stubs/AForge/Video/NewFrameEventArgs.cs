// Stand-in for the frame event of the AForge.Video camera library, which no registry here serves.
// Only the members GallaRo.TorsaFen uses are here.

using System;
using System.Drawing;

namespace AForge.Video
{
    /// <summary>
    /// The frame belongs to the source and is disposed once the handlers return, so a handler
    /// that keeps it must clone it.
    /// </summary>
    public class NewFrameEventArgs : EventArgs
    {
        public NewFrameEventArgs(Bitmap frame)
        {
            Frame = frame;
        }

        public Bitmap Frame { get; private set; }
    }

    public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);
}
