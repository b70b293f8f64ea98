namespace ZEUS_CAST.Page.ChioneLCDDisplay
{
    /// <summary>
    /// The data theme's saved settings (the .zus file): one UsrDataS per layout 1 to 4.
    /// Every slot is created with the object, so a file that lacks one still loads whole.
    /// </summary>
    public class ClassDisplay
    {
        public UsrDataS usrDataS1 = new UsrDataS();
        public UsrDataS usrDataS2 = new UsrDataS();
        public UsrDataS usrDataS3 = new UsrDataS();
        public UsrDataS usrDataS4 = new UsrDataS();
    }

    /// <summary>
    /// One layout: the reading shown in each panel A to D and the background behind them.
    /// </summary>
    public class UsrDataS
    {
        public UsrData usrDataA = new UsrData();
        public UsrData usrDataB = new UsrData();
        public UsrData usrDataC = new UsrData();
        public UsrData usrDataD = new UsrData();
        /// <summary>1 a picture, 2 an .mp4 clip.</summary>
        public int UsrBackSort = 1;
        /// <summary>Full path of the background file.</summary>
        public string UsrBackPath = "";
    }

    /// <summary>
    /// One panel: the Infor entry it shows, picked by (InforDEVICE, InforSENSOR, InforName),
    /// with the user's caption and text colour.
    /// </summary>
    public class UsrData
    {
        /// <summary>Device or fan name, matched against Infor.DriveName.</summary>
        public string InforName;
        public int InforDEVICE;
        public int InforSENSOR;
        public string Title = "";
        public byte R = 255;
        public byte G = 255;
        public byte B = 255;
    }
}
