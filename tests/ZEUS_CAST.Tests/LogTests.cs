using System;
using System.IO;
using GallaRo;
using Xunit;

namespace ZEUS_CAST.Tests
{
    /// <summary>
    /// Log writes under the Personal folder ($HOME under Mono), fixed when the class is first used.
    /// nEnable is static, so this runs in the CPUID collection, whose code also logs.
    /// </summary>
    [Collection("CPUID")]
    public class LogTests
    {
        [Fact]
        public void Writes_OnlyWhileEnableIsTwo()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"Logs\ZEUS_CAST\Main", DateTime.Now.ToString("yyyy-MM") + ".log");
            string on = "log test on " + Guid.NewGuid();
            string off = "log test off " + Guid.NewGuid();
            try
            {
                Log.nEnable = 2;
                Log.Warning(on);
                Log.nEnable = 0;
                Log.Info(off);
                Log.Error(off, new Exception(off));
            }
            finally
            {
                Log.nEnable = 2;
            }
            string text = File.ReadAllText(path);
            Assert.Contains("[WARNING] " + on, text);
            Assert.DoesNotContain(off, text);
        }
    }
}
