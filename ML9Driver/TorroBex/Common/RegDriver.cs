namespace TorroBex.Common
{
    public static class RegDriver
    {
        /// <summary>
        /// The key's text in the current language, or null when the dictionaries lack the key.
        /// </summary>
        public static string LanguageString(this string key)
        {
            return ML9Driver.Universal.LanguageString(key);
        }
    }
}
