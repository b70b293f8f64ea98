// Stand-in for the maker's serial library of the LCD panels, which cannot be had. It is a small
// working link over System.IO.Ports with a plain wire format of its own, described below.
//
// Link: the panel's USB serial (CDC) port, 115200 8N1, UTF-8 text.
//
// Host -> panel: every command is queued under a rising, non-zero serial number (SN) and written
// by a worker thread as one line
//     SN <TAB> NAME [<TAB> ARG]... <LF>
// Text arguments have tabs and line breaks replaced by spaces. Commands:
//     PLAY  name  bytecount    followed at once by that many bytes of the picture or clip
//     INFO  slot  r  g  b  title  value  unit    one data panel (slot 1..4) of the data theme
//     BRIGHT percent | ROT degree (0, 90, 180, 270) | GETBRIGHT | GETROT | GETINFO
//     TIMEOUT seconds (0 never) | CONN n | THEME id (clock: 0 off, 1..3 position, 255 redraw where
//     it was) | LOGO n | REBOOT 0|1 | RECOVERY | OSD 0|1 | STOP code (the panel ends the session)
//
// Panel -> host: one line per answer
//     CODE <TAB> SN <TAB> MESSAGE <LF>
// where SN is the command answered (0 when the panel speaks on its own):
//     989   the PLAY with this SN finished (a picture shown, a clip played through once)
//     991   the panel's state changed on its own; the host asks again
//     1000  answer to GETBRIGHT, the message is the brightness in percent
//     2000  answer to GETROT, the message is the rotation in degrees
//     201   answer to GETINFO, the message is a JSON object: version {app, firmware, hardware},
//           brightness, degree, mode, osdState, os, productId, space (KB free), logo,
//           timeout (minutes), sn, attribute
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace GASerialControl
{
    public class SerialMessenger
    {
        public delegate void DataReceivedEventHandler(int returncode, long lQueueSN, string message);

        /// <summary>
        /// Raised on a serial thread for every answer line of the panel.
        /// </summary>
        public event DataReceivedEventHandler DataReceived;

        private class Command
        {
            public long SN;
            public byte[] Head;
            public string FilePath;
        }

        private readonly string strPID;
        private SerialPort port;
        private Thread worker;
        private long lLastSN = 0;
        private readonly Queue<Command> queue = new Queue<Command>();
        private readonly AutoResetEvent queueEvent = new AutoResetEvent(false);
        private readonly StringBuilder readBuffer = new StringBuilder();

        /// <summary>
        /// Finds the COM port of the panel with this PID and opens it.
        /// </summary>
        public SerialMessenger(string pid)
        {
            strPID = pid;
            Open();
        }

        /// <summary>
        /// (Re)opens the link: the COM name is looked up again, since it may change after a re-plug.
        /// </summary>
        public bool Open()
        {
            Close();
            string portName = FindPortName();
            if (portName == null)
            {
                Console.WriteLine($"ZEUS CAST: SerialMessenger: no COM port for PID {strPID}");
                return false;
            }
            try
            {
                port = new SerialPort(portName, 115200, Parity.None, 8, StopBits.One);
                port.Encoding = Encoding.UTF8;
                port.WriteTimeout = 5000;
                port.DataReceived += Port_DataReceived;
                port.Open();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException)
            {
                Console.WriteLine($"ZEUS CAST: SerialMessenger: {portName} cannot be opened: {ex.Message}");
                port = null;
                return false;
            }
            SerialPort opened = port;
            worker = new Thread(() => WorkerLoop(opened)) { IsBackground = true, Name = "SerialMessenger " + strPID };
            worker.Start();
            return true;
        }

        /// <summary>
        /// Closes the port and drops the commands not yet written.
        /// </summary>
        public void Close()
        {
            SerialPort p = port;
            port = null;
            if (p != null)
            {
                p.DataReceived -= Port_DataReceived;
                try
                {
                    p.Close();
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    // The panel was unplugged: the port is gone already.
                    Console.WriteLine($"ZEUS CAST: SerialMessenger: close failed: {ex.Message}");
                }
            }
            queueEvent.Set();
            if (worker != null && worker != Thread.CurrentThread)
            {
                worker.Join(2000);
            }
            worker = null;
            lock (queue)
            {
                queue.Clear();
            }
        }

        /// <summary>
        /// True while the link is open.
        /// </summary>
        public bool Status()
        {
            SerialPort p = port;
            return p != null && p.IsOpen;
        }

        /// <summary>
        /// Commands queued and not yet fully written.
        /// </summary>
        public int GetQueueCount()
        {
            lock (queue)
            {
                return queue.Count;
            }
        }

        /// <summary>
        /// Sends a picture or clip for display. Returns its SN, which the panel's 989 answer
        /// carries when the play finished, or 0 if nothing was queued.
        /// </summary>
        public long SendPlayFile(string path)
        {
            if (!Status() || !File.Exists(path))
            {
                return 0;
            }
            long length = new FileInfo(path).Length;
            return Enqueue(path, "PLAY", Path.GetFileName(path), length.ToString());
        }

        /// <summary>
        /// One data panel (slot 1..4) of the data theme: title, reading, unit and colour.
        /// </summary>
        public long SendInfoData(int slot, string title, string value, string unit, byte r, byte g, byte b)
        {
            return Enqueue(null, "INFO", slot.ToString(), r.ToString(), g.ToString(), b.ToString(), title, value, unit);
        }

        public long SendBrightness(int percent)
        {
            return Enqueue(null, "BRIGHT", percent.ToString());
        }

        public long SendRotation(int degree)
        {
            return Enqueue(null, "ROT", degree.ToString());
        }

        /// <summary>
        /// Answered by 1000.
        /// </summary>
        public long QueryBrightness()
        {
            return Enqueue(null, "GETBRIGHT");
        }

        /// <summary>
        /// Answered by 2000.
        /// </summary>
        public long QueryRotation()
        {
            return Enqueue(null, "GETROT");
        }

        /// <summary>
        /// Answered by 201 (device information JSON).
        /// </summary>
        public long QueryDeviceInfo()
        {
            return Enqueue(null, "GETINFO");
        }

        public long SendTimerOut(uint seconds)
        {
            return Enqueue(null, "TIMEOUT", seconds.ToString());
        }

        public long SendConn(int n)
        {
            return Enqueue(null, "CONN", n.ToString());
        }

        public long SendPresetThemeId(int id)
        {
            return Enqueue(null, "THEME", id.ToString());
        }

        public long SendStartupLogo(int n)
        {
            return Enqueue(null, "LOGO", n.ToString());
        }

        public long SendReboot(bool b)
        {
            return Enqueue(null, "REBOOT", b ? "1" : "0");
        }

        public long SendRecovery()
        {
            return Enqueue(null, "RECOVERY");
        }

        public long SendOSDState(bool b)
        {
            return Enqueue(null, "OSD", b ? "1" : "0");
        }

        /// <summary>
        /// Tells the panel the session ends with this code, waits up to 3 s for the queue to be
        /// written, then closes the link.
        /// </summary>
        public void SafeStop(int code)
        {
            Enqueue(null, "STOP", code.ToString());
            for (int i = 0; i < 60 && GetQueueCount() > 0 && Status(); i++)
            {
                Thread.Sleep(50);
            }
            Close();
        }

        private long Enqueue(string filePath, string name, params string[] args)
        {
            if (!Status())
            {
                return 0;
            }
            long sn = Interlocked.Increment(ref lLastSN);
            StringBuilder line = new StringBuilder(sn.ToString()).Append('\t').Append(name);
            foreach (string arg in args)
            {
                line.Append('\t').Append(Regex.Replace(arg ?? "", "[\t\r\n]", " "));
            }
            line.Append('\n');
            lock (queue)
            {
                queue.Enqueue(new Command { SN = sn, Head = Encoding.UTF8.GetBytes(line.ToString()), FilePath = filePath });
            }
            queueEvent.Set();
            return sn;
        }

        /// <summary>
        /// Writes the queued commands in order; a command leaves the queue once fully written.
        /// It runs while p is the open port; a write error (the panel was unplugged) closes the link.
        /// </summary>
        private void WorkerLoop(SerialPort p)
        {
            while (port == p)
            {
                Command cmd = null;
                lock (queue)
                {
                    if (queue.Count > 0)
                    {
                        cmd = queue.Peek();
                    }
                }
                if (cmd == null)
                {
                    queueEvent.WaitOne();
                    continue;
                }
                try
                {
                    p.Write(cmd.Head, 0, cmd.Head.Length);
                    if (cmd.FilePath != null)
                    {
                        using (FileStream fs = File.OpenRead(cmd.FilePath))
                        {
                            byte[] chunk = new byte[65536];
                            int n;
                            while (port == p && (n = fs.Read(chunk, 0, chunk.Length)) > 0)
                            {
                                p.Write(chunk, 0, n);
                            }
                        }
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is TimeoutException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
                {
                    if (port == p)
                    {
                        Console.WriteLine($"ZEUS CAST: SerialMessenger: write of SN {cmd.SN} failed: {ex.Message}");
                        Close();
                    }
                    return;
                }
                lock (queue)
                {
                    if (queue.Count > 0)
                    {
                        queue.Dequeue();
                    }
                }
            }
        }

        private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            List<string> lines = new List<string>();
            lock (readBuffer)
            {
                try
                {
                    readBuffer.Append(((SerialPort)sender).ReadExisting());
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is TimeoutException)
                {
                    return;
                }
                string text = readBuffer.ToString();
                int end = text.LastIndexOf('\n');
                if (end < 0)
                {
                    return;
                }
                lines.AddRange(text.Substring(0, end).Split('\n'));
                readBuffer.Remove(0, end + 1);
            }
            foreach (string line in lines)
            {
                string[] parts = line.TrimEnd('\r').Split(new[] { '\t' }, 3);
                if (parts.Length >= 2 && int.TryParse(parts[0], out int code) && long.TryParse(parts[1], out long sn))
                {
                    DataReceived?.Invoke(code, sn, parts.Length > 2 ? parts[2] : "");
                }
            }
        }

        /// <summary>
        /// The COM name ("COMn") from the Name of the panel's PnP entity: VID_1D6B for PID 0111,
        /// VID_1B80 for the others.
        /// </summary>
        private string FindPortName()
        {
            string vid = strPID == "0111" ? "1D6B" : "1B80";
            string query = "SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '%USB\\\\VID_" + vid + "&PID_" + strPID + "%'";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementObject device in searcher.Get())
                {
                    Match m = Regex.Match(device.GetPropertyValue("Name") as string ?? "", @"\((COM\d+)\)");
                    if (m.Success)
                    {
                        return m.Groups[1].Value;
                    }
                }
            }
            return null;
        }
    }
}
