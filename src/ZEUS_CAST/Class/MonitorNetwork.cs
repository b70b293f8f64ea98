using System;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace ZEUS_CAST.Class
{
    /// <summary>
    /// Upload and download speed of the network interfaces that are up, from their byte counters.
    /// </summary>
    public class MonitorNetwork
    {
        public string UpSpeed = "0 Mbps";
        public string DownSpeed = "0 Mbps";

        private long lastSent;
        private long lastReceived;
        /// <summary>
        /// Time since the previous sample; null before the first.
        /// </summary>
        private Stopwatch watch;
        private readonly object sync = new object();

        /// <summary>
        /// Takes a sample and sets the speeds from the bytes counted since the previous call, over
        /// the real time between the two. The first call gives 0. Home calls it from its own
        /// loop and from its constructor, so the sample and the time are taken under one lock.
        /// </summary>
        public void GetNet()
        {
            lock (sync)
            {
                long sent = 0;
                long received = 0;
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up || nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    {
                        continue;
                    }
                    IPv4InterfaceStatistics stats = nic.GetIPv4Statistics();
                    sent += stats.BytesSent;
                    received += stats.BytesReceived;
                }

                double seconds = (watch == null) ? 0 : watch.Elapsed.TotalSeconds;
                UpSpeed = Mbps(sent - lastSent, seconds);
                DownSpeed = Mbps(received - lastReceived, seconds);
                lastSent = sent;
                lastReceived = received;
                watch = Stopwatch.StartNew();
            }
        }

        /// <summary>
        /// Bytes over seconds as text in megabits per second, e.g. "12.3 Mbps". No time, or a count
        /// that went down (an interface went away), gives 0.
        /// </summary>
        private static string Mbps(long bytes, double seconds)
        {
            double mbps = 0;
            if (seconds > 0 && bytes > 0)
            {
                mbps = bytes * 8 / seconds / 1000000;
            }
            return mbps.ToString("0.#") + " Mbps";
        }
    }
}
