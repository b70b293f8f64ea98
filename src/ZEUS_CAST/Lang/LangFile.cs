/*
 * Declares a delegate type for handlers that receive a language string.
 */
using ZEUS_CAST.Page;

namespace ZEUS_CAST.Lang
{ 
    public delegate void ChangeLanguageDelegate(string lang);
}
