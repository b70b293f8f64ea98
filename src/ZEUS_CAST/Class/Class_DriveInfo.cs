using System.Collections.Generic;
using System.IO;

namespace ZEUS_CAST.Class
{
    /// <summary>
    /// The drives for the Home page: Updata() lists them, GetNo(i) fills Name and Load for one.
    /// </summary>
    public class Class_DriveInfo
    {
        private List<DriveInfo> drives = new List<DriveInfo>();

        /// <summary>
        /// Name of the selected drive, e.g. "C:\".
        /// </summary>
        public string Name = "";

        /// <summary>
        /// Used space of the selected drive in whole percent, 0 to 100.
        /// </summary>
        public int Load;

        /// <summary>
        /// Re-reads the drives and returns how many there are. Drives that are not ready (an empty
        /// card reader, a disc drive with no disc) or report no size are left out: their use
        /// cannot be read.
        /// </summary>
        public int Updata()
        {
            drives.Clear();
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && drive.TotalSize > 0)
                {
                    drives.Add(drive);
                }
            }
            return drives.Count;
        }

        /// <summary>
        /// Selects drive i of the last Updata() and sets Name and Load.
        /// </summary>
        public void GetNo(int i)
        {
            DriveInfo drive = drives[i];
            Name = drive.Name;
            Load = (int)((drive.TotalSize - drive.TotalFreeSpace) * 100 / drive.TotalSize);
        }
    }
}
