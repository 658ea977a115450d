namespace TorbeNix.Droid
{
    /// <summary>
    /// String values of SharedPrefs by name (PreferencesConstants), so both read the same stored values.
    /// </summary>
    public static class Preferences
    {
        public static string GetString(string key)
        {
            // key must name a public static string property of SharedPrefs. An unknown name gives
            // a null PropertyInfo, and this call then throws.
            return (string)typeof(SharedPrefs).GetProperty(key).GetValue(null);
        }

        public static void AddorUpdateString(string key, string value)
        {
            // Goes through the property setter, so caching and Commit apply as usual.
            typeof(SharedPrefs).GetProperty(key).SetValue(null, value);
        }
    }
}
