/*
 * Declares a plain value type holding a process serial number, file name and send time, plus two
 * enums for power events and display rotation.
 */
using System;
using System.Runtime;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using Microsoft.Win32;
using System.Windows.Shell;
using Newtonsoft.Json;
using System.IO.Compression;

namespace NovaTools
{
    struct MyLCDPlayData
    {
        public Int64 processSN;
        public string fileName;
        public Int64 sendTime;

    }

    /// <summary>
    /// Numbering starts at 1, so the members run 1 through 5, and a default PowerState of 0 matches
    /// no member.
    /// </summary>
    public enum PowerState { pw_suspend = 1, pw_resume, pw_shutdown, pw_lockScreen, pw_unlockScreen };
    /// <summary>
    /// Members run 0 through 3, with the normal direction as the default value.
    /// </summary>
    public enum RotateDir { DirNormal = 0, Dir90Deg, Dir180Deg, Dir270Deg };
}
