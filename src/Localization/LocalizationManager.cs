/*
 * Builds a table of language tag to LocalizationData at Awake, picks the active language from the
 * device's settings tags, and copies that language's key/value pairs into a lowercase-keyed string
 * table. The indexer, HasTranslation and GetFormattedString read that table and return the key
 * itself when no translation exists. Selection runs again each time the app resumes, and the table
 * is rebuilt only when the chosen key changes or the table is empty.
 */
using System;
using System.Collections.Generic;
using Scripts.Native;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.Serialization;

namespace Scripts.Localization
{
    public class LocalizationManager : MonoBehaviour
    {
        [SerializeField]
        private string DefaultLanguage;

        [SerializeField]
        public int PreferredKeyPrefixIndex;

        [SerializeField]
        public string[] KeyPrefixes;

        public LocalizationData[] LocalizationDataAssets;

        /// <summary>
        /// Keyed by bare language or by "language-region", as built in Awake.
        /// </summary>
        private readonly Dictionary<string, LocalizationData> _languagesData = new Dictionary<string, LocalizationData>();

        private readonly Dictionary<string, string> _localizationStrings = new Dictionary<string, string>();

        public event Action OnLanguageChangedEvent;

        private string _selectedLanguageKey;

        protected void Awake()
        {
            foreach (var data in LocalizationDataAssets)
            {
                if (string.IsNullOrEmpty(data.Region))
                {
                    _languagesData[data.Language] = data;
                }
                else
                {
                    // For Language "pt" and Region "BR" the asset is stored under "pt-BR", and
                    // also under "pt" unless an earlier asset already took it; a later region-less
                    // "pt" asset still overwrites that entry.
                    var key = data.Language + "-" + data.Region;
                    _languagesData[key] = data;
                    if (!_languagesData.ContainsKey(data.Language))
                    {
                        _languagesData[data.Language] = data;
                    }
                }
            }

            // Only logs; startup continues with the same DefaultLanguage value.
            if (string.IsNullOrEmpty(DefaultLanguage) || !_languagesData.ContainsKey(DefaultLanguage))
            {
                Log.Error("[LanguageManager] Default language is not supported " + DefaultLanguage);
            }

            UpdateSelectedLanguage();
        }

        public string GetFormattedString(string key, params object[] objs)
        {
            string localized;
            // Keys are lowercased on insert and lookup, so matching ignores case; a missing key
            // comes back unformatted.
            return _localizationStrings.TryGetValue(key.ToLower(), out localized) ? string.Format(localized, objs) : key;
        }

        public bool HasTranslation(string key)
        {
            return _localizationStrings.ContainsKey(key.ToLower());
        }

        public string this[string key]
        {
            get
            {
                string localizedString;
                return _localizationStrings.TryGetValue(key.ToLower(), out localizedString) ? localizedString : key;
            }
        }

        private void OnApplicationPause(bool pause)
        {
            // Resuming rechecks the device language tags.
            if (!pause)
            {
                UpdateSelectedLanguage();
            }
        }

        private void UpdateSelectedLanguage()
        {
            var oldSelectedLanguage = _selectedLanguageKey;
            _selectedLanguageKey = GetSelectedLanguage();
            // Count == 0 also forces a reload for a language whose data holds no keys.
            if (_localizationStrings.Count == 0 || _selectedLanguageKey != oldSelectedLanguage)
            {
                _localizationStrings.Clear();
                var selectedLanguage = _languagesData[_selectedLanguageKey];

                // Keys and Values are read as parallel arrays; keys that differ only in case keep
                // the last value.
                for (var index = 0; index < selectedLanguage.Keys.Length; index++)
                {
                    var key = selectedLanguage.Keys[index].ToLower();
                    var value = selectedLanguage.Values[index];
                    _localizationStrings[key] = value;
                }

                if (OnLanguageChangedEvent != null)
                {
                    OnLanguageChangedEvent();
                }
            }

            Log.Message("Selected langauge: " + _selectedLanguageKey);
        }

        private string GetSelectedLanguage()
        {
            var settingsTags = NativeUtils.GetSettingsLanguageTags();
            Log.Message("[LocalizationManager] Settings language tag: " + settingsTags);

            if (string.IsNullOrEmpty(settingsTags))
            {
                return DefaultLanguage;
            }

            // With tags "fr-CA,en-US" and only "en" and "fr" loaded, "fr-CA" misses, its prefix
            // "fr" matches and is returned before "en-US" is tried.
            var languageTags = settingsTags.Split(',');
            foreach (var languageTag in languageTags)
            {
                if (_languagesData.ContainsKey(languageTag))
                {
                    return languageTag;
                }

                var split = languageTag.Split('-');
                if (split.Length > 1)
                {
                    var language = split[0];
                    if (_languagesData.ContainsKey(language))
                    {
                        return language;
                    }
                }
            }

            // Reached when no tag or prefix matches.
            return DefaultLanguage;
        }
    }
}
