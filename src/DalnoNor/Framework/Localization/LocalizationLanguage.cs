/*
 * Holds one language's strings: its key and a Values list read by index alongside
 * LocalizationData.Keys. CompareValues is true only when both lists have the same length and equal
 * strings in order.
 */
using System;
using System.Collections.Generic;

namespace DalnoNor.Framework.Localization 
{
    [Serializable]
	public class LocalizationLanguage
	{
		public string			LanguageKey = string.Empty;

		public List<string>		Values = new List<string>();
		
		public	static	bool	CompareValues(LocalizationLanguage lan1, LocalizationLanguage lan2)
		{
			if (lan1.Values.Count != lan2.Values.Count)
			{
				return	false;
			}

			for (int i = 0; i < lan1.Values.Count; ++i)
			{
				// String != compares contents, ordinal and case-sensitive, not references.
				if (lan1.Values[i] != lan2.Values[i])
				{
					return	false;
				}
			}

			return	true;
		}
	}
}
