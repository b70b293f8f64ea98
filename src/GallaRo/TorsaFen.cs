/*
 * Lists DirectShow video input devices through AForge, reports each device's frame sizes and runs
 * one capture source at a time. The device list and the current source are static, so every
 * instance shares them. LoadWebCamList must run before LoadSupportedResolutions or StartWebCam,
 * which index its result by cameraIndex. StartWebCam replaces any running source, and StopWebCam
 * stops it on the thread pool.
 */
using AForge.Video;
using AForge.Video.DirectShow;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GallaRo
{
    public class TorsaFen
    {
        private static FilterInfoCollection videoDevices;
        private static VideoCaptureDevice videoSource;

        public List<String> LoadWebCamList()
        {
            List<String> retList = new List<String>();
            // Load available video devices
            videoDevices = new FilterInfoCollection(FilterCategory.VideoInputDevice);

            foreach (AForge.Video.DirectShow.FilterInfo device in videoDevices)
            {
                retList.Add(device.Name);
            }

            return retList;
        }

        public List<CameraResolution> LoadSupportedResolutions(int cameraIndex)
        {
            List<CameraResolution> retList = new List<CameraResolution>();   

            // Entries follow VideoCapabilities order, which StartWebCam indexes with
            // resolutionIndex on its own new device object.
            var device = new AForge.Video.DirectShow.VideoCaptureDevice(videoDevices[cameraIndex].MonikerString);

            foreach (var capability in device.VideoCapabilities)
            {
                retList.Add(new CameraResolution(capability.FrameSize.Width, capability.FrameSize.Height));
            }

            return retList;
        }

        public void StartWebCam(int cameraIndex, int resolutionIndex, NewFrameEventHandler NewFrame)
        {
            // The old source is stopped fully before the new one for the same device starts.
            if(videoSource != null)
            {
                if(videoSource.IsRunning)
                {
                    videoSource.SignalToStop();
                    videoSource.WaitForStop();
                }
            }

            videoSource = new VideoCaptureDevice(videoDevices[cameraIndex].MonikerString);
            videoSource.VideoResolution = videoSource.VideoCapabilities[resolutionIndex];
            // The handler is attached before Start so that the first frame reaches it.
            videoSource.NewFrame += NewFrame;
            videoSource.Start();


            
        }

        /// <summary>
        /// async void returns to the caller at the first await. The source is still stopping after
        /// that, so IsRunning may report true for a while.
        /// </summary>
        public async void StopWebCam()
        {
            if (videoSource != null)
            {
                if (videoSource.IsRunning)
                {
                    VideoCaptureDevice stoppingSource = videoSource;

                    // Signal to stop
                    await Task.Run(() => stoppingSource.SignalToStop());

                    // Wait for the camera to fully stop
                    await Task.Run(() => stoppingSource.WaitForStop());

                    // A StartWebCam call during the awaits replaces videoSource, and this check
                    // keeps that new source from being cleared.
                    if (videoSource == stoppingSource)
                        videoSource = null; // Set to null after stopping
                }
            }
        }

        public bool IsRunning()
        {
            bool isRunning = false;

            if (videoSource != null)
            {
                if (videoSource.IsRunning)
                {
                   isRunning = true;
                }
            }

            return isRunning;
        }

    }
}
