using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GallaRo;
using Microsoft.Win32;
using Xunit;

namespace ZEUS_CAST.Tests
{
    public class SyraRexRegSettingsManagerTests : IDisposable
    {
        private static readonly string Store = Path.Combine(Path.GetTempPath(), "zeus-cast-registry-" + Guid.NewGuid().ToString("N"));
        private const string KeyPath = @"Software\ZEUSCAST\Tests";

        static SyraRexRegSettingsManagerTests()
        {
            // Mono keeps HKEY_CURRENT_USER in files under $HOME/.mono/registry, a folder it fixes on
            // first use; point it at a temporary folder before then.
            FieldInfo userStore = typeof(Registry).Assembly.GetType("Microsoft.Win32.KeyHandler")?.GetField("user_store", BindingFlags.Static | BindingFlags.NonPublic);
            userStore?.SetValue(null, Store);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeyPath, false);
            if (Directory.Exists(Store))
            {
                Directory.Delete(Store, true);
            }
        }

        [Fact]
        public void Values_RoundTripByKind()
        {
            SyraRexRegSettingsManager settings = new SyraRexRegSettingsManager(KeyPath);

            // Colours pack as ABGR from the high byte down.
            settings.SetColorValue("Colour", 255, 128, 0, 255);
            Assert.Equal(unchecked((int)0xFF0080FF), settings.GetDWordValue("Colour"));
            Assert.Equal((255, 128, 0, 255), settings.GetColorValue("Colour"));
            Assert.Equal((-1, -1, -1, -1), settings.GetColorValue("NoColour"));

            // An empty or missing string gives the default; a string is no DWORD.
            settings.SetStringValue("Empty", "");
            settings.SetStringValue("Text", "7");
            Assert.Equal("default", settings.GetStringValue("Empty", "default"));
            Assert.Equal("default", settings.GetStringValue("Missing", "default"));
            Assert.Equal("7", settings.GetStringValue("Text", "default"));
            Assert.Null(settings.GetDWordValue("Text"));

            settings.SetStringList("List", new List<string> { "a", "b c" });
            Assert.Equal(new[] { "a", "b c" }, settings.GetStringList("List"));
            Assert.Empty(settings.GetStringList("NoList"));
        }
    }
}
