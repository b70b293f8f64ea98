namespace CHIONE_CAST_LITE.Note
{
    /// <summary>
    /// The CHIONE VA user settings, saved by HIDB533 as User.uo.
    /// </summary>
    public class User
    {
        public Control c;

        public class Control
        {
            public int Display;
            public int Temp;
            public bool Scale;
            public bool FanSpeedSwich;
            public int FanSpeedRPM;
            public string FanSpeedName;
            public bool PumpSpeedSwich;
            public int PumpSpeedRPM;
            public string PumpSpeedName;
        }
    }
}
