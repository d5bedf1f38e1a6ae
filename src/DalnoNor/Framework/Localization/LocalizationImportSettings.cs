/*
 * Asset listing localization files to import, each with a file name and key, plus a save
 * directory.
 */
using System;
using UnityEngine;

namespace DalnoNor.Framework.Localization
{
	public class LocalizationImportSettings : ScriptableObject
	{
		[Serializable]
		public class ImportSetting
		{
            public string FileName;
			public string Key;
		}

		public	string					SaveDirectory;
		public	ImportSetting[]			Files;
	}
}
