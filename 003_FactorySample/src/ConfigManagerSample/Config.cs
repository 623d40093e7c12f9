/*
 * Describes the sample configuration in an XML-serializable shape: planets with name, position and
 * colour, and named strings with one text per language. The current language is stored in an
 * observable subject created by the constructor. The subject field is excluded from XML, while the
 * public currentLanguage property that reads and writes it is not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Landenor.Helpers.DesignPatterns;
using UnityEngine;

namespace ConfigManagerSample
{
	[Serializable]
	public class Config
	{
		[Serializable]
		public class Planet
		{
			[XmlAttribute]
			public string name;
			public Vector3 localPosition;
			public Color color;
		}

		[Serializable]
		public class LocalizedString
		{
			public enum Language
			{
				English,
				French
			}

			[Serializable]
			public class Translation
			{
				[XmlAttribute]
				public Language language;
				[XmlText]
				public string text;
			}

			[XmlAttribute]
			public string name;
			public List<Translation> translations = new List<Translation>();

			[XmlIgnore]
			public Dictionary<Language, string> stringsByLanguage
			{
				get
				{
					// Rebuilt on every access. Two translations for the same language make
					// ToDictionary throw.
					return translations.ToDictionary(translation => translation.language, translation => translation.text);
				}
			}
		}

		[XmlIgnore]
		public ObserverSubjectEnum<LocalizedString.Language> currentLanguageObserved;

		public LocalizedString.Language currentLanguage
		{
			get
			{
				return currentLanguageObserved.val;
			}
			set
			{
				currentLanguageObserved.val = value;
			}
		}

		public List<Planet> planets = new List<Planet>();
		public List<LocalizedString> localizedStrings = new List<LocalizedString>();

		[XmlIgnore]
		public Dictionary<string, LocalizedString> localizedStringsByName
		{
			get
			{
				return localizedStrings.ToDictionary(localizedString => localizedString.name);
			}
		}

		public Config()
		{
			currentLanguageObserved = new ObserverSubjectEnum<LocalizedString.Language>(this, LocalizedString.Language.English);
		}
	}
}
