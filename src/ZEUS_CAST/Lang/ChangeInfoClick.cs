using System.Windows;

namespace ZEUS_CAST.Lang
{
    public class ChangeInfoClick
    {
        // Define a delegate for the event
        public delegate void LanguageChangeHandler(string languageCode);

        // Define an event using the delegate
        public static event LanguageChangeHandler OnLanguageChange;

        // Method to publish language change
        public static void ChangeLanguagePublish(string languageCode)
        {
            // Static event: subscribers stay referenced until they unsubscribe, and with none the
            // call does nothing.
            OnLanguageChange?.Invoke(languageCode);
        }
    }
}
