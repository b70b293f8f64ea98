namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    /// <summary>
    /// One reading the data theme can show, as listed in its sensor list.
    /// </summary>
    public class Infor
    {
        /// <summary>-1 none, 4 CPU, 20 GPU, 400 motherboard, 1 fan (RPM), 2 fan (PWM).</summary>
        public int Devices;
        /// <summary>0 none, 2 temperature, 32 utilisation, 4 fan.</summary>
        public int Sensors;
        /// <summary>The label shown in the list.</summary>
        public string UiName;
        /// <summary>Device or fan name.</summary>
        public string DriveName;
        /// <summary>Equals the entry's index in the list.</summary>
        public int No;
        /// <summary>Default or user caption.</summary>
        public string UiText;
    }
}
