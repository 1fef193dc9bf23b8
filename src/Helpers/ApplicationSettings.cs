/*
 * Stores and reads typed values in either the app's roaming or its local settings container,
 * chosen on each call by the roaming flag, which defaults to roaming. Reads fall back to a default
 * when the key is absent or holds a value of another type, so a read with the wrong type gets the
 * default instead of an invalid cast exception.
 */
using System.Collections.Generic;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Calsania.WinRT.Helpers
{
    public static class ApplicationSettings
    {
        public static void SetSetting<T>(string key, T value, bool roaming = true)
        {
            var container = roaming ? ApplicationData.Current.RoamingSettings : ApplicationData.Current.LocalSettings;
            container.Values[key] = value;
        }

        public static T GetSetting<T>(string key, bool roaming = true)
        {
            return GetSetting<T>(key, default(T), roaming);
        }

        public static T GetSetting<T>(string key, T defaultValue, bool roaming = true)
        {
            var container = roaming ? ApplicationData.Current.RoamingSettings : ApplicationData.Current.LocalSettings;

            // The "is T" check is what keeps the cast below from throwing; a stored null also
            // fails it, so null reads back as the default.
            if (container.Values.ContainsKey(key) == false || (container.Values[key] is T) == false)
            {
                return defaultValue;
            }

            return (T)container.Values[key];
        }

        public static bool HasSetting<T>(string key, bool roaming = true)
        {
            var container = roaming ? ApplicationData.Current.RoamingSettings : ApplicationData.Current.LocalSettings;
            return container.Values.ContainsKey(key) && (container.Values[key] is T);
        }

        public static bool RemoveSetting(string key, bool roaming = true)
        {
            var container = roaming ? ApplicationData.Current.RoamingSettings : ApplicationData.Current.LocalSettings;
            // A missing key returns false without calling Remove.
            return container.Values.ContainsKey(key) && container.Values.Remove(key);
        }
    }
}
