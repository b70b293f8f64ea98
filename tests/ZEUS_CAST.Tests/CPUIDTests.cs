/*
 * Drives a CPUID instance against a sensor table written as JSON beside the program, then checks
 * what its hook and hookup callbacks report and which values land in its sensor lists. Each test
 * writes the table with WriteTable, starts the instance with StartCPUID, and polls the recorded
 * callback values with WaitFor until enough reading passes have run. Dispose closes the instance
 * and puts back whatever table file was there before, or deletes the file if none was. Tests that
 * rewrite the table mid-run wait for two more hookups, so that a whole pass reads the new file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Xunit;

namespace ZEUS_CAST.Tests
{
    /// <summary>
    /// CPUID through the SDK stand-in, which reads cpuidsdk.json beside the program. The SDK object
    /// is static, so these tests run one at a time and put back the table they found.
    /// </summary>
    [Collection("CPUID")]
    public class CPUIDTests : IDisposable
    {
        /// <summary>
        /// Built from the program's base folder, so every test and the field below use one path.
        /// </summary>
        private static readonly string TablePath = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, "cpuidsdk.json");
        /// <summary>
        /// Read when each test instance is built, before any WriteTable, so Dispose can restore the
        /// file as it was; null means no file existed, and Dispose then deletes the file instead.
        /// </summary>
        private readonly string shippedTable = File.Exists(TablePath) ? File.ReadAllText(TablePath) : null;
        /// <summary>
        /// Values passed to the hook and hookup callbacks, in arrival order; the callbacks lock the
        /// list while adding because they may run on another thread.
        /// </summary>
        private readonly List<int> hooks = new List<int>();
        private readonly List<int> hookups = new List<int>();
        /// <summary>
        /// Set only by StartCPUID; a test that never starts one leaves it null, and Dispose checks
        /// for that.
        /// </summary>
        private CPUID cpuid;

        public void Dispose()
        {
            if (cpuid != null)
            {
                // Stops the instance before the table is put back; the pause leaves time after
                // CloseWork before the file changes or the next test starts.
                cpuid.CloseWork();
                Thread.Sleep(600);
            }
            if (shippedTable != null)
            {
                File.WriteAllText(TablePath, shippedTable);
            }
            else
            {
                File.Delete(TablePath);
            }
        }

        /// <summary>
        /// Only name and value vary; id, min and max are fixed at 1, 0 and 100.
        /// </summary>
        private static object Sensor(string name, float value)
        {
            return new { id = 1, name = name, value = value, min = 0, max = 100 };
        }

        private static object Device(int deviceClass, string name, Dictionary<int, object[]> sensors)
        {
            return new { @class = deviceClass, name = name, sensors = sensors };
        }

        /// <summary>
        /// Overwrites the table with one CPU, two GPUs, a drive, two memory modules and a board.
        /// cpuTemperatureName names the second sensor in both CPU lists, so "Package" or another
        /// name decides which CPU sensor is picked; memoryTemperature sets DIMM A, and DIMM B reads
        /// one more, so the default gives 35 and 36.
        /// </summary>
        private static void WriteTable(string cpuTemperatureName, float memoryTemperature = 35)
        {
            object table = new
            {
                version = 1,
                devices = new[]
                {
                    Device(4, "CPU", new Dictionary<int, object[]>
                    {
                        { 8192, new[] { Sensor("Core #0", 41), Sensor(cpuTemperatureName, 55) } },
                        { 20480, new[] { Sensor("IA Cores", 12), Sensor(cpuTemperatureName, 35) } },
                    }),
                    Device(32, "GPU A", new Dictionary<int, object[]>
                    {
                        { 8192, new[] { Sensor("GPU", 60) } },
                        { 12288, new[] { Sensor("Fan #1", 1200) } },
                        { 24576, new[] { Sensor("Fan #1", 40) } },
                    }),
                    Device(32, "GPU B", new Dictionary<int, object[]> { { 8192, new[] { Sensor("GPU", 62) } } }),
                    Device(16, "Drive", new Dictionary<int, object[]> { { 8192, new[] { Sensor("Assembly", 30) } } }),
                    Device(2048, "DIMM A", new Dictionary<int, object[]> { { 8192, new[] { Sensor("Module", memoryTemperature) } } }),
                    Device(2048, "DIMM B", new Dictionary<int, object[]> { { 8192, new[] { Sensor("Module", memoryTemperature + 1) } } }),
                    Device(1024, "Board", new Dictionary<int, object[]>
                    {
                        { 12288, new[] { Sensor("CPU", 900), Sensor("Pump", -CPUIDSDK.MAX_FLOAT), Sensor("System", 700) } },
                        { 24576, new[] { Sensor("CPU", 50) } },
                    }),
                },
            };
            // Anonymous-type property names are written as they stand, so the file holds version,
            // devices, class, name and sensors.
            File.WriteAllText(TablePath, JsonConvert.SerializeObject(table));
        }

        private void StartCPUID()
        {
            // Both delegates are set before Init, so no callback fired during start-up is missed.
            cpuid = new CPUID();
            cpuid.hook = new CPUID.Hook(i => { lock (hooks) hooks.Add(i); });
            cpuid.hookup = new CPUID.HookUp(i => { lock (hookups) hookups.Add(i); });
            cpuid.Init();
        }

        /// <summary>
        /// Polls every 50 ms until the list holds at least count entries or the seconds run out,
        /// then asserts and reports how many calls came. Example: WaitFor(hookups, 2, 10) returns
        /// as soon as a second hookup arrives, or fails after 10 s.
        /// </summary>
        private void WaitFor(List<int> calls, int count, int seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (calls.Count < count && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            Assert.True(calls.Count >= count, "waited for " + count + " calls, got " + calls.Count);
        }

        [Fact]
        public void Init_HooksOnceThenReadsEveryDeviceOnEachPass()
        {
            WriteTable("Package");
            StartCPUID();
            // Two hookups show the reading loop repeated, while hooks must still hold the single 1
            // from start-up.
            WaitFor(hookups, 2, 10);

            Assert.Equal(new[] { 1 }, hooks.ToArray());
            Assert.All(hookups.ToArray(), i => Assert.Equal(1, i));
            // GPUs follow table order; the drive list holds the one drive and the memory list both
            // modules.
            Assert.Equal(new[] { "GPU A", "GPU B" }, cpuid.ListSensorGpuTEM.Select(s => s.deviceName));
            Assert.Equal(new[] { 60f, 62f }, cpuid.ListSensorGpuTEM.Select(s => s.Value));
            Assert.Single(cpuid.ListSensorDriveTEM);
            Assert.Equal(new[] { "DIMM A", "DIMM B" }, cpuid.ListSensorMemoryTEM.Select(s => s.deviceName));
            // Board fans first, then each GPU's; the pump's "no reading" is left out.
            Assert.Equal(new[] { "CPU 900 RPM", "System 700 RPM", "Fan #1 1200 RPM" }, cpuid.ListSensorFan.Select(s => s.sensorName + " " + s.Value + " " + s.sensorValueUnit));
            // Only sensors under key 24576 appear here, the board's first and then the GPU's, each
            // with a % unit.
            Assert.Equal(new[] { "CPU 50 %", "Fan #1 40 %" }, cpuid.ListSensorFanPWM.Select(s => s.sensorName + " " + s.Value + " " + s.sensorValueUnit));
        }

        [Fact]
        public void CpuTemperatureAndPower_PreferPackage_ElseFixedIndex()
        {
            WriteTable("Package");
            StartCPUID();
            WaitFor(hookups, 1, 10);
            // With a sensor named Package present, the temperature comes from it in the 8192 list
            // (55) and the power from the same name in the 20480 list (35).
            Assert.Equal(55f, cpuid.sENSORcpuTEM.Value);
            Assert.Equal(35f, cpuid.sENSORcpuPOW.Value);

            // The table is read again on each pass; without a "package" sensor, index 0 is read.
            WriteTable("Core #1");
            // Counting from the hookups already seen and waiting for two more means at least one
            // whole pass started after the new file was written.
            int seen = hookups.Count;
            WaitFor(hookups, seen + 2, 10);
            // Index 0 now gives both values: Core #0 at 41 and IA Cores at 12.
            Assert.Equal(41f, cpuid.sENSORcpuTEM.Value);
            Assert.Equal(12f, cpuid.sENSORcpuPOW.Value);
        }

        [Fact]
        public void MemoryModules_EachReadOnEveryPass()
        {
            WriteTable("Package");
            StartCPUID();
            WaitFor(hookups, 1, 10);
            // Each module keeps its own value: 35 and 36 by default.
            Assert.Equal(new[] { 35f, 36f }, cpuid.ListSensorMemoryTEM.Select(s => s.Value));

            // With 45, a later pass must show 45 and 46.
            WriteTable("Package", 45);
            int seen = hookups.Count;
            WaitFor(hookups, seen + 2, 10);
            Assert.Equal(new[] { 45f, 46f }, cpuid.ListSensorMemoryTEM.Select(s => s.Value));
        }

        [Fact]
        public void MissingTable_EndsInHookMinusOne()
        {
            // With no table file at all, start-up is expected to fail rather than read anything.
            File.Delete(TablePath);
            StartCPUID();
            // One more init cycle follows the first failure; each takes about 4 s.
            WaitFor(hooks, 2, 20);

            // Each failed start calls hook with -1, error_code ends at 2, and hookup is never
            // called.
            Assert.Equal(new[] { -1, -1 }, hooks.ToArray());
            Assert.Equal(2, cpuid.error_code);
            Assert.Empty(hookups);
        }
    }
}
