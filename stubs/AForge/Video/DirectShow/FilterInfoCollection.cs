// Stand-in for the camera list of the AForge.Video.DirectShow library, which no registry here
// serves and which needs DirectShow. It is not that library: the cameras are those of the JSON
// table webcams.json beside the program, a name and the frame sizes each offers:
//   [ { "name": "...", "sizes": [ { "width": 640, "height": 480 } ] } ]
// Only the members GallaRo.TorsaFen uses are here.

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace AForge.Video.DirectShow
{
    public static class FilterCategory
    {
        /// <summary>
        /// The category of the cameras in webcams.json.
        /// </summary>
        public static readonly Guid VideoInputDevice = new Guid("aba7fe39-61ed-4731-ade1-197c088894df");
    }

    public class FilterInfo
    {
        internal FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Names the camera for VideoCaptureDevice.
        /// </summary>
        public string MonikerString { get; private set; }
    }

    /// <summary>
    /// The cameras of the table in the given category, in table order; none when the table is
    /// missing.
    /// </summary>
    public class FilterInfoCollection : CollectionBase
    {
        public FilterInfoCollection(Guid category)
        {
            if (category == FilterCategory.VideoInputDevice)
            {
                List<CameraTable.Camera> cameras = CameraTable.Read();
                for (int i = 0; i < cameras.Count; i++)
                {
                    InnerList.Add(new FilterInfo(cameras[i].Name, CameraTable.Moniker(i)));
                }
            }
        }

        public FilterInfo this[int index]
        {
            get { return (FilterInfo)InnerList[index]; }
        }
    }

    /// <summary>
    /// Reads webcams.json beside the program.
    /// </summary>
    internal static class CameraTable
    {
        private const string MonikerPrefix = "webcams.json#";

        public static string Moniker(int index)
        {
            return MonikerPrefix + index;
        }

        /// <summary>
        /// The camera a moniker names, or null.
        /// </summary>
        public static Camera Find(string moniker)
        {
            int index;
            List<Camera> cameras = Read();
            if (moniker != null && moniker.StartsWith(MonikerPrefix) && int.TryParse(moniker.Substring(MonikerPrefix.Length), out index) && index >= 0 && index < cameras.Count)
            {
                return cameras[index];
            }
            return null;
        }

        public static List<Camera> Read()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "webcams.json");
            if (!File.Exists(path))
            {
                return new List<Camera>();
            }
            return JsonConvert.DeserializeObject<List<Camera>>(File.ReadAllText(path)) ?? new List<Camera>();
        }

        public class Camera
        {
            [JsonProperty("name")] public string Name { get; set; }
            [JsonProperty("sizes")] public List<FrameSize> Sizes { get; set; } = new List<FrameSize>();
        }

        public class FrameSize
        {
            [JsonProperty("width")] public int Width { get; set; }
            [JsonProperty("height")] public int Height { get; set; }
        }
    }
}
