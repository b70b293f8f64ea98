namespace GallaRo
{
    /// <summary>
    /// Keys of the web services the LCD themes use.
    /// </summary>
    public static class APIKeyManager
    {
        /// <summary>
        /// The AI theme's key, value "AIAPIKey" under HKCU\Software\ZEUSCAST; null when not set.
        /// </summary>
        public static string GetAPIKeyFromRegistry()
        {
            return new SyraRexRegSettingsManager(@"Software\ZEUSCAST").GetStringValue("AIAPIKey");
        }
    }
}
