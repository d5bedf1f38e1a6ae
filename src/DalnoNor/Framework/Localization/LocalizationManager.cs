/*
 * Holds localized strings for every loaded language in one scene object and answers lookups in the
 * language currently selected. Get creates the object on first use and loads every
 * LocalizationData asset from the Resources "Localization" folder. More data can be added later
 * through LoadLocalizationData or LoadStringData. The first language any loader sees becomes
 * current, and SetLanguage switches it and raises LanguageChanged. Each returned string runs
 * through ParseText, which replaces bracketed commands such as [loc:key], [newline] or
 * [style:name], so one entry can pull in other entries or platform-specific text.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace DalnoNor.Framework.Localization
{
	public class LocalizationManager : MonoBehaviour
	{
        public delegate void LanguageChangedHandler();
        /// <summary>
        /// Subscribers are called with no arguments after SetLanguage has swapped the current
        /// language, so they must read fresh strings themselves.
        /// </summary>
        public LanguageChangedHandler LanguageChanged;

		private static LocalizationManager instance;
        /// <summary>
        /// The outer key is the language and the inner key is the string key. The language indexer
        /// returns that language's whole inner dictionary, which SetLanguage keeps as
        /// currentLanguage.
        /// </summary>
        private Dictionary2D<string, string, string> languageLookup; // Language, Key, Value
		/// <summary>
		/// Null until a loader or SetLanguage sets it. HasString and GetString read it directly, so
		/// some content must be loaded before any lookup.
		/// </summary>
		private Dictionary<string, string> currentLanguage;

        public void OnLanguageChanged()
        {
            if (LanguageChanged != null)
            {
                LanguageChanged();
            }
        }

		/// <summary>
		/// Lazily creates the singleton. AddComponent runs Awake at once on the new active object,
		/// so languageLookup exists before LoadContent fills it.
		/// </summary>
		public static LocalizationManager Get()
		{
            if (instance == null)
            {
                GameObject go = new GameObject("LocalizationManager");
                instance = go.AddComponent<LocalizationManager>();
                instance.LoadContent();
            }

			return instance;
		}

        public List<string> Languages
        {
            get
            {
                // Builds a new list on each read from the language keys of languageLookup, so
                // callers can change it freely.
                return new List<string>(languageLookup.Groups.Keys);
            }
        }

        private void LoadContent()
        {
            LocalizationData[] loadedContent = Resources.LoadAll<LocalizationData>("Localization");

            foreach (LocalizationData item in loadedContent)
            {
                LoadLocalizationData(item);
            }
        }

        /// <summary>
        /// Names passed to LoadStringData. A repeated name is ignored instead of being loaded
        /// twice.
        /// </summary>
        private List<string> loadedStringDatas = new List<string>();

        private void Awake()
        {
            languageLookup = new Dictionary2D<string,string,string>();            
        }

        /// <summary>
        /// Sets the currently active langauge
        /// </summary>
        /// <param name="language">Language to set to</param>
        public void SetLanguage(string language)
        {
            Debug.Log("SetLanguage: " + language);

            currentLanguage = languageLookup[language];

            OnLanguageChanged();
        }

        /// <summary>
        /// Returns true if the current language has a string for this key
        /// </summary>
        public bool HasString(string key)
        {
            return currentLanguage.ContainsKey(key);
        }

        /// <summary>
        /// Gets a formatted text based on the arguments
        /// </summary>
        public string GetFormatted(string key, params object[] args)
        {
            // The string is parsed first and then used as a format pattern, so braces in localized
            // text are placeholders. For example, an entry "{0} coins" with args 5 gives "5
            // coins".
            string text = GetString(key);
            return string.Format(text, args);
        }

        /// <summary>
        /// Gets the localized string of the key in the currently set language.
        /// 
        /// Returns english if no string was found for that language.
        /// 
        /// Returns a debug string if there is no data for that key
        /// </summary>
        /// <param name="key">Key to retrieve</param>
        /// <returns>String of key in current language (english if missing)</returns>
        public string GetString(string key, Object context = null)
        {
            // Lookup order is the current language, then the "en" table, then the literal
            // "[Undefined]". A miss in the current language logs an error with context attached
            // for the console, even when English supplies the text.
            if (currentLanguage.ContainsKey(key))
            {
                return ParseText(currentLanguage[key]);
            }

            Debug.LogError(string.Format("Current language does not have localization for key '{0}'", key), context);

            if (languageLookup.Contains("en", key))
            {
                return ParseText(languageLookup["en"][key]);
            }

            return "[Undefined]";
        }

        #region Localization text processing
        /// <summary>
        /// Each non-greedy [..] match is replaced by ParseTextCommand's result for the text between
        /// the brackets. A command therefore ends at its first closing bracket and cannot hold
        /// another bracketed command. Example: "Hi[newline][loc:name]" becomes "Hi", then "\r\n",
        /// then the parsed string for key "name".
        /// </summary>
        private  string  ParseText(string text)
        {
            Regex regex = new Regex(@"\[(.*?)\]", RegexOptions.Multiline);
            
            return regex.Replace(text, match => ParseTextCommand(match.Groups[1].Value));
        }

        /// <summary>
        /// The command is split on every colon; the first part picks the action and the second is
        /// its argument. A name that matches no case comes back as the inner text without brackets,
        /// so "[abc]" turns into "abc". loc and locUpper recurse through GetString, so a referenced
        /// entry is parsed as well.
        /// </summary>
        private  string  ParseTextCommand(string command)
        {
            string[] commands = command.Split(':');

            if (commands[0] == "loc")
            {
                return GetString(commands[1]);
            }
            else if (commands[0] == "locUpper")
            {
                return GetString(commands[1]).ToUpper();
            }
            else if (commands[0] == "platform")
            {
                if (commands.Length != 2)
                {
                    Debug.LogError("Cannot parse platform text command");
                }

                return ProcessPlatformCommand(commands[1].Trim());
            }
            else if (commands[0] == "newline")
            {
                return "\r\n";
            }
            else if (commands[0] == "quote")
            {
                return "'";
            }
            else if (commands[0] == "dblquote")
            {
                return "\"";
            }
            else if (commands[0] == "style")
            {
                if (commands.Length != 2)
                {
                    Debug.LogError("Cannot parse style text command");
                }                
                return string.Format("<style=\"{0}\">", commands[1]);
            }
            else if (commands[0] == "/style")
            {
                return "</style>";
            }

            return command;
        }

        /// <summary>
        /// Expects an argument like "(Mobile=tap, Default=click)". The text in the first
        /// parentheses is split on commas and equals signs into platform/key pairs, and a repeated
        /// platform name makes Add throw. The key for GetPlatformString's result is tried first,
        /// then "Default", and the chosen key is resolved through GetString. On desktop, that
        /// example yields GetString("click").
        /// </summary>
        private string ProcessPlatformCommand(string command)
        {
            Regex regex = new Regex(@"\((.*?)\)", RegexOptions.Multiline);
            Match match = regex.Match(command);
            if (match == null || !match.Success)
            {
                Debug.LogError("Invalid command: " + command);
                return command;
            }

            command = match.Groups[1].Value;

            Dictionary<string, string> recs = new Dictionary<string, string>();
            string[] parameters = command.Split(',');
            for (int i = 0; i < parameters.Length; i++)
            {
                string[] pair = parameters[i].Split('=');
                string key = pair[0].Trim();
                string value = pair[1].Trim();
                recs.Add(key, value);
            }

            string platformString = GetPlatformString();

            string locKey;
            if (!recs.TryGetValue(platformString, out locKey))
            {
                if (!recs.TryGetValue("Default", out locKey))
                {                    
                    Debug.LogError("No default platform key in command: " + command);
                }
            }

            return GetString(locKey);       
        }

        /// <summary>
        /// Mobile is checked before console, and every other platform counts as Desktop.
        /// </summary>
        private string GetPlatformString()
        {
            if (Application.isMobilePlatform)
            {
                return "Mobile";
            }
            else if (Application.isConsolePlatform)
            {
                return "Console";
            }
            else
            {
                return "Desktop";
            }
        }
        #endregion

        /// <summary>
        /// For each language in the asset, Keys[i] is paired with that language's Values[i], so
        /// every Values list must be at least as long as Keys. If no language is current yet, the
        /// asset's first language becomes current.
        /// </summary>
        public void LoadLocalizationData(LocalizationData data)
        {
            foreach (LocalizationLanguage rec in data.Languages)
            {
                for (int i = 0; i < data.Keys.Count; i++)
                {
                    languageLookup.Set(rec.LanguageKey, data.Keys[i], rec.Values[i]);
                }
            }

            if (currentLanguage == null && data.Languages.Count >0)
            {
                SetLanguage(data.Languages[0].LanguageKey);
            }
        }

        public void LoadStringData(string name, string language, StringDictionaryData stringData)
        {
            // The duplicate check happens before any Set, so a repeated name changes nothing.
            if (loadedStringDatas.Contains(name))
            {
                Debug.Log("String data already loaded: " + name);
                return;
            }
            
            for (int i = 0; i < stringData.Count; i++)
            {
                languageLookup.Set(language, stringData.Keys[i], stringData.Values[i]);
            }

            loadedStringDatas.Add(name);

            // The language passed becomes current only if none is set yet.
            if (currentLanguage == null)
            {
                SetLanguage(language);
            }
        }
    }
}
