using System.Collections.Generic;
using UnityEngine;

namespace DalnoNor.Framework.Localization
{
	/// <summary>
	/// A flat string table for one language: Values[i] is the text for Keys[i].
	/// </summary>
	public class StringDictionaryData : ScriptableObject
	{
		public List<string> Keys = new List<string>();

		public List<string> Values = new List<string>();

		public int Count
		{
			get { return Keys.Count; }
		}
	}
}
