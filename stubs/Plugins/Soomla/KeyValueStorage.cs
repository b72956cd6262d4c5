// Stand-in for Soomla's KeyValueStorage: the game's local key/value store, kept for real in PlayerPrefs under a key prefix.
using UnityEngine;

namespace Soomla
{
    public static class KeyValueStorage
    {
        const string Prefix = "soomla.kvs.";

        // null when the key was never set
        public static string GetValue(string key)
        {
            return PlayerPrefs.HasKey(Prefix + key) ? PlayerPrefs.GetString(Prefix + key) : null;
        }

        public static void SetValue(string key, string val)
        {
            PlayerPrefs.SetString(Prefix + key, val);
            PlayerPrefs.Save();
        }

        public static void DeleteKeyValue(string key)
        {
            PlayerPrefs.DeleteKey(Prefix + key);
            PlayerPrefs.Save();
        }
    }
}
