/*
 * Holds the English bag and the current language's bag, each loaded through
 * LogicDataManager.LoadTable as "StringBag_<code>". A missing table becomes an empty dictionary,
 * so lookups fall through instead of failing. ChangeLanguage saves and reloads independently and
 * leaves CurrentSupportedLanguage as it was.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>
    /// The localized strings: the current language's bag, then the English bag, then the key itself.
    /// The chosen language is kept in PlayerPrefs ("language").
    /// </summary>
    public class StringBagStorage
    {
        private Dictionary<string, string> m_bag;
        private Dictionary<string, string> m_defaultBag;

        public SupportLanguage CurrentSupportedLanguage { get; set; }

        public StringBagStorage()
        {
            // English loads first, so the fallback exists before the chosen bag is read.
            m_defaultBag = loadBag(SupportLanguage.kEnglish);
            CurrentSupportedLanguage = (SupportLanguage)PlayerPrefs.GetInt("language", (int)SupportLanguage.kEnglish);
            ChangeLanguage(CurrentSupportedLanguage, false, true);
        }

        public void ChangeLanguage(SupportLanguage language, bool save, bool reload)
        {
            if (save)
                PlayerPrefs.SetInt("language", (int)language);
            if (reload)
                m_bag = loadBag(language);
        }

        public string GetString(string key)
        {
            string text;
            // Example: a key missing from the Japanese bag but present in English returns the
            // English text. A key in neither returns itself.
            if (m_bag.TryGetValue(key, out text) || m_defaultBag.TryGetValue(key, out text))
                return text;
            return key;
        }

        public string GetLanguageCode(SupportLanguage language)
        {
            switch (language)
            {
                case SupportLanguage.kKorean: return "ko";
                case SupportLanguage.kJapanese: return "ja";
                case SupportLanguage.kChineseCn: return "zh-cn";
                case SupportLanguage.kChineseTw: return "zh-tw";
                // Any other value, including kEnglish, gives "en".
                default: return "en";
            }
        }

        private Dictionary<string, string> loadBag(SupportLanguage language)
        {
            return LogicDataManager.LoadTable<Dictionary<string, string>>("StringBag_" + GetLanguageCode(language)) ?? new Dictionary<string, string>();
        }
    }
}
