/*
 * Loads keyword;value lines for a language from Resources into a dictionary and resolves keywords
 * to localized, optionally formatted text. The constructor loads English at once, so lookups work
 * right after construction. Components register a callback with a keyword, and OnLanguageChanged
 * re-resolves each keyword and passes the text to its callback. A keyword without a translation
 * comes back unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Tordalor.Services;
using Tordalor.Utils;
using TMPro;

using UnityEngine;

namespace Tordalor.Localization
{
    public class LocalizationServiceImpl: LocalizationService, Service
    {
        private const string LANGUAGE_PATH = "Languages/";
        private const SystemLanguage DEFAULT_LANGUAGE = SystemLanguage.English;

        /// <summary>
        /// Maps SystemLanguage names to resource folder codes; only English is registered, and
        /// loading a language missing here makes LoadFile's dictionary index throw.
        /// </summary>
        private readonly Dictionary<string, string> languageFolders = new Dictionary<string, string>();
        /// <summary>
        /// One entry per component: its update callback and the keyword it shows.
        /// </summary>
        private readonly Dictionary<LocalizationComponent, Pair<Action<LocalizationComponent, string>, string>> onLanguageChangeActions = new Dictionary<LocalizationComponent, Pair<Action<LocalizationComponent, string>, string>>();
        private readonly Dictionary<string, string> dictionary = new Dictionary<string, string>();
        
        public LocalizationServiceImpl()
        {
            languageFolders.Add("English", "EN");
            LoadLanguage(SystemLanguage.English, dictionary);
        }

        private void LoadLanguage(SystemLanguage parLanguage, Dictionary<string, string> parDictionary)
        {
            parDictionary.Clear();
            LoadFile(parLanguage, "text", parDictionary);
        }
        
        public void RegisterOnLanguageChangeAction(LocalizationComponent parLocalizationComponent, Action<LocalizationComponent, string> parUpdateLanguage, string parKeyword)
        {
            // Dictionary.Add throws when the same component registers twice.
            onLanguageChangeActions.Add(parLocalizationComponent, new Pair<Action<LocalizationComponent, string>, string>(parUpdateLanguage, parKeyword));
        }

        private void OnLanguageChanged()
        {
            foreach (KeyValuePair<LocalizationComponent, Pair<Action<LocalizationComponent, string>, string>> vPair in onLanguageChangeActions)
            {
                vPair.Value.first(vPair.Key, GetLocalizedValue(vPair.Value.second));
            }
        }

        /// <summary>
        /// A missing keyword falls back to the keyword itself. string.Format runs only when
        /// arguments are given, so braces in a value are left alone otherwise; "Level {0}" with 3
        /// gives "Level 3".
        /// </summary>
        public string GetLocalizedValue(string parKeyword, params object[] parParams)
        {
            string vText = parKeyword;
            if (dictionary.ContainsKey(parKeyword))
            {
                vText = dictionary[parKeyword];
            }

            if (parParams != null && parParams.Length > 0)
            {
                vText = string.Format(vText, parParams);
            }

            return vText;
        }

        private void LoadFile(SystemLanguage parLanguage, string parFileName, Dictionary<string, string> parDictionary)
        {
            // Gives Languages/EN/text for English.
            string vFilePath = LANGUAGE_PATH + languageFolders[parLanguage.ToString()] + '/' + parFileName;

            string vData = ResourceUtils.GetDataFromFile(vFilePath);

            char[] vDelimiterChars = {'\r', '\n'};

            if (!string.IsNullOrEmpty(vData))
            {
                // Each non-empty line not starting with # or // is split on ';': the first field
                // is the key and the second is the value with escape sequences unescaped. Later
                // fields are ignored, and lines without a ';' are skipped.
                string[] vLines = vData.Split(vDelimiterChars, StringSplitOptions.RemoveEmptyEntries);

                foreach (string vLine in vLines)
                {
                    if (!vLine.StartsWith("#") && !vLine.StartsWith("//"))
                    {
                        string[] vData2 = vLine.Split(';');

                        if (vData2.Length > 1)
                        {
                            string vKeyword = vData2[0];

                            // The first occurrence of a key wins; later duplicates only log a
                            // warning.
                            if (!parDictionary.ContainsKey(vKeyword))
                            {
                                var vValue = System.Text.RegularExpressions.Regex.Unescape(vData2[1]);
                                // Turns en dashes into plain hyphens.
                                vValue = vValue.Replace('–', '-');
                                parDictionary.Add(vKeyword, vValue);
                            }
                            else
                            {
                                Debug.LogWarning(vData2[0] + " appear twice in file " + vFilePath);
                            }
                        }
                    }
                }
            }
            else if (parLanguage != DEFAULT_LANGUAGE)
            {
                Debug.LogWarning("File " + parFileName + " is missing for language " + parLanguage);
            }
            else
            {
                Debug.LogWarning("File " + parFileName + " is missing for language " + parLanguage);
            }
        }
    }
}
