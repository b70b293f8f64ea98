using System;
using System.Linq;
using System.Windows;

namespace ZEUS_CAST.Lang
{
    public class ChangeService
    {
        // Event raised when the language is changed
        public event ChangeLanguageDelegate OnChangeLanguage;

        // Action to change the language
        public event Action<string> mChangeLanguage;

        // Current language resource dictionary
        public ResourceDictionary _currentLanguage = null;

        // Method to publish the language change event
        public void mmChangeLanguagePublish(string lang)
        {
            if (OnChangeLanguage != null)
            {
                OnChangeLanguage(lang);
            }
        }

        // Method to change the language and publish the change event
        public void ChangeLanguagePublish(string newLanguage)
        {
            // LanguageManager is updated before any handler runs, so listeners reading the
            // language see the new value.
            LanguageManager.Instance.SetLanguage(newLanguage);

            // Invoke specific action if set
            mChangeLanguage?.Invoke(newLanguage);

            // Handlers of both events receive the same code; a handler that throws stops the
            // remaining ones.
            if (OnChangeLanguage != null)
            {
                OnChangeLanguage(newLanguage);
            }
        }

        // Method to retrieve localized string from current language resource dictionary
        public string GetLocalizedString(string key)
        {
            // Contains guards the indexer; the cast throws if the stored value is not a string.
            if (_currentLanguage != null && _currentLanguage.Contains(key))
            {
                return (string)_currentLanguage[key];
            }
            // A missing key is shown as its own text, and a null _currentLanguage yields every key
            // unchanged.
            return key; // Return key if not found
        }
    }
}
