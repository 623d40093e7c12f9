/*
 * Describes, with System.Xml.Serialization attributes, an XML document whose TranslationConfig
 * root carries a language attribute and holds Translation elements, each a key attribute with its
 * text; config stays null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Landenor.Helpers
{
	/// <summary>
	/// Holds the translations read by UnityTranslationManager.
	/// </summary>
	public class Translator
	{
		[Serializable]
		[XmlRoot( "TranslationConfig" )]
		public class TranslationConfig
		{
			[Serializable]
			public class Translation
			{
				[XmlAttribute]
				public string key;
				[XmlText]
				public string text;
			}

			[XmlAttribute]
			public string language;
			[XmlElement( "Translation" )]
			public List<Translation> translations = new List<Translation>();
		}

		public TranslationConfig config;
	}
}
