using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace ZEUS_CAST.Lang
{
    /// <summary>
    /// The language of the program: one ResourceDictionary per language (Lang/en-US.xaml,
    /// Lang/zh-TW.xaml), merged into the application resources that the pages read.
    /// </summary>
    public class LanguageManager
    {
        public static LanguageManager Instance { get; } = new LanguageManager();

        /// <summary>
        /// Raised with the code after SetLanguage has put the new strings in place.
        /// </summary>
        public event Action<string> mChangeLanguage;

        /// <summary>
        /// Code of the language set last, e.g. "en-US".
        /// </summary>
        public string CurrentLanguage { get; private set; } = "en-US";

        private LanguageManager()
        {
        }

        /// <summary>
        /// Loads Lang/{code}.xaml and puts it into Application.Current.Resources in place of the
        /// language dictionary there before (the one App.xaml merges at start, or the one set
        /// last). ChangeService reads the same dictionary.
        /// </summary>
        public void SetLanguage(string code)
        {
            ResourceDictionary dictionary = new ResourceDictionary();
            dictionary.Source = new Uri("Lang/" + code + ".xaml", UriKind.Relative);

            Collection<ResourceDictionary> merged = Application.Current.Resources.MergedDictionaries;
            int index = -1;
            for (int i = 0; i < merged.Count; i++)
            {
                Uri source = merged[i].Source;
                if (source != null && source.OriginalString.Contains("Lang/"))
                {
                    index = i;
                    break;
                }
            }
            if (index < 0)
            {
                merged.Add(dictionary);
            }
            else
            {
                merged[index] = dictionary;
            }

            ChangeInfo.Service._currentLanguage = dictionary;
            CurrentLanguage = code;
            mChangeLanguage?.Invoke(code);
        }

        /// <summary>
        /// The string of key in the current language, or the key itself when there is none.
        /// </summary>
        public string GetLocalizedString(string key)
        {
            return ChangeInfo.Service.GetLocalizedString(key);
        }
    }
}
