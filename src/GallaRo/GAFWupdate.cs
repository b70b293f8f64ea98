namespace GallaRo
{
    /// <summary>
    /// Firmware data of the LCD panels.
    /// </summary>
    public class GAFWupdate
    {
        /// <summary>
        /// The panel's device information (its 201 answer), read with Newtonsoft. Space, Logo and
        /// Timeout read -1 when the answer has no such field.
        /// </summary>
        public class MyFWInfoData
        {
            public FWVersion Version { get; set; }
            public int Brightness { get; set; }
            public int Degree { get; set; }
            public int Mode { get; set; }
            public int OsdState { get; set; }
            public int OS { get; set; }
            public int ProductId { get; set; }
            public int Space { get; set; } = -1;
            public int Logo { get; set; } = -1;
            public int Timeout { get; set; } = -1;
            public string SN { get; set; }
            public object Attribute { get; set; }
        }

        public class FWVersion
        {
            public string App { get; set; }
            public string Firmware { get; set; }
            public string Hardware { get; set; }
        }
    }
}
