/*
 * Holds a table of localized strings. Keys lists string ids, and each language's Values is
 * parallel to it, so Values[i] translates Keys[i]. The editing methods keep this alignment by
 * adding or removing the same index in every language. OnEnable builds languageLookup by
 * LanguageKey. GetLanguage and HasLanguage use that lookup, scanning the list only outside play
 * mode while the lookup is unbuilt. IsEqual tells whether another key list and language set match
 * this table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DalnoNor.Framework.Localization
{
	public class LocalizationData : ScriptableObject 
	{
		[HideInInspector]
		public List<string>							Keys = new List<string>();

		[HideInInspector]
		public List<LocalizationLanguage>			Languages = new List<LocalizationLanguage>();

		private	Dictionary<string, LocalizationLanguage>	languageLookup;

		/// <summary>
		/// Two languages with the same key make Add throw. Languages added after this point are not
		/// in the lookup until OnEnable runs again.
		/// </summary>
		private	void	OnEnable()
		{
			this.languageLookup = new Dictionary<string, LocalizationLanguage>();
			
			foreach (LocalizationLanguage lan in this.Languages)
			{
				this.languageLookup.Add(lan.LanguageKey, lan);
			}
		}

		public	LocalizationLanguage		GetLanguage(string key)
		{
			if (!Application.isPlaying && this.languageLookup == null)
            {
				foreach (LocalizationLanguage lan in this.Languages)
				{
					if (lan.LanguageKey == key)
					{
						return	lan;
					}
				}

				return	null;
			}
			
			// An unknown key throws KeyNotFoundException here; only the scan path above returns
			// null.
			return	this.languageLookup[key];
		}
		
		/// <summary>
		/// Example: with Keys ["hello","bye"] and "en" Values ["Hi","Bye"], the key "bye" gives
		/// index 1 and returns "Bye". IndexOf picks the first match if a key is repeated.
		/// </summary>
		public	string	GetString(string languageKey, string key)
		{
			int		index = this.Keys.IndexOf(key);
			
			if (index == -1)
			{
				return	null;
			}
			
			LocalizationLanguage	lan = this.GetLanguage(languageKey);
			
			if (lan == null)
			{
				return	null;
			}

			return	lan.Values[index];
		}
		
		/// <summary>
		/// Every existing language gets the same value, so all Values lists grow together with
		/// Keys.
		/// </summary>
		public	void	NewItem(string key = "", string value = "")
		{		
			this.Keys.Add(key);

			foreach (LocalizationLanguage lan in this.Languages)
			{
				lan.Values.Add(value);
			}
		}

		/// <summary>
		/// The index must be valid in Keys and in every language's Values.
		/// </summary>
		public	void	RemoveAt(int index)
		{
			this.Keys.RemoveAt(index);

			foreach (LocalizationLanguage lan in this.Languages)
			{
				lan.Values.RemoveAt(index);
			}
		}
		
		public	bool	HasLanguage(string key)
		{
            if (!Application.isPlaying && this.languageLookup == null)
            {
                foreach (LocalizationLanguage lan in this.Languages)
                {
                    if (lan.LanguageKey == key)
                    {
                        return    true;
                    }
                }

                return    false;
            }

			return	this.languageLookup.ContainsKey(key);
		}
		
		/// <summary>
		/// One empty string per existing key keeps the new language aligned with Keys.
		/// </summary>
		public	LocalizationLanguage	NewLanguage(string key = "")
		{
			LocalizationLanguage	lan = new LocalizationLanguage();
			lan.LanguageKey = key;
			
			this.Languages.Add(lan);

			foreach (string iKey in this.Keys)
			{
				lan.Values.Add(string.Empty);
			}

			return	lan;
		}
		
		public	LocalizationLanguage	DuplicateLanguage(LocalizationLanguage language)
		{
			LocalizationLanguage	lan = new LocalizationLanguage();
			// Duplicating the same language twice gives two languages with the same key, which the
			// Add in OnEnable then rejects.
			lan.LanguageKey = language.LanguageKey + " copy";
			
			foreach (string value in language.Values)
			{
				lan.Values.Add(value);
			}
	
			this.Languages.Add(lan);
			
			return	lan;
		}

		/// <summary>
		/// Removes by reference and leaves languageLookup unchanged.
		/// </summary>
		public	void	DeleteLanguage(LocalizationLanguage language)
		{
			this.Languages.Remove(language);
		}

		/// <summary>
		/// Returns false when data is null or its lookup is unbuilt. Otherwise it needs equal
		/// language counts, the same keys in the same order, every language present with the same
		/// value count, and equal values.
		/// </summary>
		public	static	bool	IsEqual(LocalizationData data, List<string> keys, Dictionary<string, LocalizationLanguage> languages)
		{
			if (data == null)
			{
				return	false;
			}

			if (data.languageLookup == null || languages == null)
			{
				return	false;
			}

			if (data.languageLookup.Count != languages.Count)
			{
				return	false;
			}

			if (data.Keys.Count != keys.Count)
			{
				return	false;
			}

			for (int i = 0; i < keys.Count; ++i)
			{
				if (data.Keys[i] != keys[i])
				{
					return	false;
				}
			}

			foreach (string key in languages.Keys)
			{
				if (!data.languageLookup.ContainsKey(key))
				{
					return	false;
				}

				if (data.languageLookup[key].Values.Count != languages[key].Values.Count)
				{
					return	false;
				}
			}

			foreach (string key in languages.Keys)
			{
				LocalizationLanguage	newLan = languages[key];
				LocalizationLanguage	oldLan = data.languageLookup[key];

				if (!LocalizationLanguage.CompareValues(newLan, oldLan))
				{
					return	false;
				}
			}

			return	true;
		}
	}
}
