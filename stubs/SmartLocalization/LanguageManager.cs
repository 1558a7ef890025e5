// Stand-in for the SmartLocalization plug-in: the language manager that gives the text of a key from the strings file of the current language.
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace SmartLocalization
{
	/// <summary>
	/// Reads the TextAsset "Strings.&lt;code&gt;.xml" from Resources (format:
	/// &lt;strings&gt;&lt;string key="..."&gt;text&lt;/string&gt;...&lt;/strings&gt;); English is loaded first.
	/// </summary>
	public class LanguageManager
	{
		const string DefaultLanguage = "en";

		static LanguageManager instance;

		Dictionary<string, string> texts;
		string languageCode;

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
					instance = new LanguageManager();
				return instance;
			}
		}

		LanguageManager()
		{
			if (!TryLoad(DefaultLanguage))
			{
				Debug.Log("SmartLocalization: no strings file for language '" + DefaultLanguage + "'");
				texts = new Dictionary<string, string>();
				languageCode = DefaultLanguage;
			}
		}

		/// <summary>The text of the key in the current language; the key itself when the language has no such key.</summary>
		public string GetTextValue(string key)
		{
			string value;
			if (key != null && texts.TryGetValue(key, out value))
				return value;
			return key;
		}

		/// <summary>Switches to the language with that code; a language with no strings file keeps the current one.</summary>
		public void ChangeLanguage(string languageCode)
		{
			if (languageCode == null || languageCode == this.languageCode)
				return;
			if (!TryLoad(languageCode))
				Debug.Log("SmartLocalization: no strings file for language '" + languageCode + "', keeping '" + this.languageCode + "'");
		}

		bool TryLoad(string code)
		{
			// As in Unity, a resource is named without its file extension.
			TextAsset asset = Resources.Load<TextAsset>("Strings." + code);
			if (asset == null)
				return false;
			var doc = new XmlDocument();
			doc.LoadXml(asset.text);
			var loaded = new Dictionary<string, string>();
			foreach (XmlNode node in doc.GetElementsByTagName("string"))
			{
				XmlAttribute key = node.Attributes["key"];
				if (key != null)
					loaded[key.Value] = node.InnerText;
			}
			texts = loaded;
			languageCode = code;
			return true;
		}
	}
}
