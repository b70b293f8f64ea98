using System.Windows;

namespace ZEUS_CAST.Lang
{
    public class ChangeInfo
    {
        /// <summary>
        /// One shared instance, created on first use of ChangeInfo; assigning a new one loses
        /// existing subscriptions.
        /// </summary>
        public static ChangeService Service { get; set; } = new ChangeService();

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeInfo"/> class.
        /// </summary>
        public ChangeInfo()
        {
        }
    }
}
