/*
 * Keeps one shared table that maps language keys of the form OCR_ABBYY7_LANGUAGE_n to a display
 * name and an OCR engine name, read from a resource text picked by the current UI language.
 * Initialize must run before GetInstance, which throws until then. Forward lookups take a key or a
 * number and build the key. Reverse lookups walk numbers 0 to no_of_languages - 1 and return the
 * first match, or -1 if none matches.
 */
using System;
using System.IO;
using System.Collections;

namespace QuanoRex.Util {
	class AbbyyLangManager
	{
		private static AbbyyLangManager instance;
		private Hashtable langCache;
		private Constants.TextLanguage currentLang;
		static bool initalized;
		/// <summary>
		/// Upper bound for every number scan here, so the scans only reach entries numbered 0
		/// through 179.
		/// </summary>
		private int no_of_languages = 180;

		public int No_of_languages
		{
			get { return no_of_languages; }
		}
		
		/// <summary>
		/// Builds the single instance eagerly but leaves it marked uninitialized, so GetInstance
		/// refuses it until Initialize has run.
		/// </summary>
		static AbbyyLangManager()
		{
			AbbyyLangManager.instance = new AbbyyLangManager();
			AbbyyLangManager.initalized = false;
		}

		private AbbyyLangManager()
		{			
			// Starting at none means the first SetLanguage with any other language differs and
			// loads the cache. Initialize(none) loads nothing and leaves the cache empty.
			this.currentLang = Constants.TextLanguage.none;
			this.langCache = new Hashtable();
		}

		internal static AbbyyLangManager GetInstance() 
		{
			if (AbbyyLangManager.initalized) 
			{
				return AbbyyLangManager.instance;
			}
			else
				throw new QuanoRexException("TXT_ABBYY_TEXT_NOT_INITALIZED");
		}

		internal static void Initialize(Constants.TextLanguage inLang) 
		{
			instance.SetLanguage(inLang);
			initalized = true;
		}

		public void SetLanguage(Constants.TextLanguage inLang) 
		{
			// The cache is rebuilt only when the language actually changes; repeated calls with
			// the same language do nothing.
			if (inLang != currentLang) 
			{
				currentLang = inLang;
				ReloadLangCache();
			}
		}

		internal string GetDisplayLang(int id) 
		{
			return GetDisplayLang("OCR_ABBYY7_LANGUAGE_" + Convert.ToString(id));
		}

		internal string GetDisplayLang(string id)
		{
			string langStr;
			try
			{
				// Keys are stored in upper case, so lookup is case-insensitive. A missing key
				// returns the id itself, and a null id fails in ToUpper and is caught, so it
				// returns null.
				AbbyyLangObj langObj = (AbbyyLangObj)langCache[id.ToUpper()];
				if (langObj != null)
				{
					langStr = langObj.name;
				}
				else
				{
					langStr = id;

				}
			}
			catch
			{
				langStr = id;
			}

			return langStr;
		}

		internal string GetAbbyyLang(int id) 
		{
			return GetAbbyyLang("OCR_ABBYY7_LANGUAGE_" + Convert.ToString(id));
		}

		internal string GetAbbyyLang(string id)
		{
			string langStr = "";
			try
			{
				// A missing key or a null id yields an empty string rather than the key.
				AbbyyLangObj langObj = (AbbyyLangObj)langCache[id.ToUpper()];
				if (langObj != null)
				{
					langStr = langObj.abbyyName;
				}
			}
			catch
			{
				langStr = "";
			}

			return langStr;
		}



		/// <summary>
		/// Compares against the stored key, which is trimmed and upper-cased, with case-sensitive
		/// Equals. For example, OCR_ABBYY7_LANGUAGE_3 returns 3, but a lower-case spelling returns
		/// -1.
		/// </summary>
		internal int GetAbbyyIntIdFromStringId(string inAbbyyLang) 
		{
			int abbyyId = -1;
			if (inAbbyyLang != null && inAbbyyLang.Length > 0 ) 
			{
				for (int lang = 0; lang < no_of_languages; lang++) 
				{
					AbbyyLangObj langObj = this.GetAbbyyLangObj(lang);
					if (langObj != null && inAbbyyLang.Equals(langObj.id)) 
					{
						abbyyId = lang;
						break;
					} 
				}
			}
			return abbyyId;
		}

		/// <summary>
		/// Matches the engine name exactly as read from the resource, including any surrounding
		/// spaces.
		/// </summary>
		internal int GetAbbyyIntId(string inAbbyyLang) 
		{
			int abbyyId = -1;
			if (inAbbyyLang != null && inAbbyyLang.Length > 0 )
			{
				for (int lang = 0; lang < no_of_languages; lang++) 
				{
					AbbyyLangObj langObj = this.GetAbbyyLangObj(lang);
					if (langObj != null && inAbbyyLang.Equals(langObj.abbyyName)) 
					{
						abbyyId = lang;
						break;
					} 
				}
			}
			return abbyyId;
		}

		/// <summary>
		/// Matches the display name in the current UI language, so the same name can give -1 after
		/// a language change.
		/// </summary>
		internal int GetAbbyyIntIdFromDisplayLang(string displayName) 
		{
			int abbyyId = -1;
			if (displayName != null && displayName.Length > 0 )
			{
				for (int lang = 0; lang < no_of_languages; lang++) 
				{
					AbbyyLangObj langObj = this.GetAbbyyLangObj(lang);
					if (langObj != null && displayName.Equals(langObj.name)) 
					{
						abbyyId = lang;
						break;
					} 
				}
			}
			return abbyyId;
		}

		

		internal string[] GetAllAvalibleLanguages2()
		{
			// Numbers 35 and 170 to 178 are skipped and stay null in the array. Other slots hold
			// the display name, or the bare key when the cache lacks it.
			string[] resLangs = new string[no_of_languages];
			for (int langId=0 ; langId < no_of_languages; langId++)
			{
				if (langId < 170 || langId > 178)
				{
					if (langId != 35)
					{
						resLangs[langId] = GetDisplayLang(langId);
					}
				}
			}
			return resLangs;
		}

		internal AbbyyLangObj GetAbbyyLangObj(int index) 
		{
			return (AbbyyLangObj)this.langCache["OCR_ABBYY7_LANGUAGE_" + Convert.ToString(index)];
		}

		#region helper functions
		private void ReloadLangCache() 
		{
			// Clearing first means that switching to none leaves an empty cache, so every lookup
			// falls back.
			this.langCache.Clear();
			if (this.currentLang != Constants.TextLanguage.none) 
			{
				System.IO.StringReader sr;
				switch (this.currentLang) 
				{
					case Constants.TextLanguage.sv:
						sr = new System.IO.StringReader(BelleNex.Properties.Resources.abbyy_lang_sv);
						break;
					case Constants.TextLanguage.fr:
						sr = new System.IO.StringReader(BelleNex.Properties.Resources.abbyy_lang_fr);
						break;
					case Constants.TextLanguage.de:
						sr = new System.IO.StringReader(BelleNex.Properties.Resources.abbyy_lang_de);
						break;
					case Constants.TextLanguage.es:
						sr = new System.IO.StringReader(BelleNex.Properties.Resources.abbyy_lang_es);
						break;
					case Constants.TextLanguage.it:
						sr = new System.IO.StringReader(BelleNex.Properties.Resources.abbyy_lang_it);
						break;
					case Constants.TextLanguage.ru:
						sr = new System.IO.StringReader(BelleNex.Properties.Resources.abbyy_lang_ru);
						break;
					// Any UI language without its own resource, English included, uses the English
					// table.
					default:
						sr = new System.IO.StringReader(BelleNex.Properties.Resources.abbyy_lang_en);
						break;	
				}
				// A read or parse failure is swallowed, and entries added before it stay in the
				// cache.
				try 
				{
					string line = sr.ReadLine();
					while ( line != null ) 
					{
						string quote = "\"";
						char[] quoteChars = quote.ToCharArray();
						// Lines starting with #, ;, // or any casing of rem are treated as
						// comments.
						if (!line.StartsWith("#") && !line.ToLower().StartsWith("rem") && !line.StartsWith(";") && !line.StartsWith("//"))
						{
							// The line is split on double quotes. For example,
							// OCR_ABBYY7_LANGUAGE_3 "Name" "Eng" gives five parts: the key, Name,
							// a space, Eng and an empty tail. Lines without exactly two quoted
							// values are dropped.
							string[] parts = line.Split(quoteChars, 5);
							if (parts.Length == 5) 
							{
								string key = parts[0];
								string langStr = parts[1];
								string abbyyLang = parts[3];
								if (key != null && key.Length > 0) 
								{
									key = key.Trim().ToUpper();
									// When a key repeats, the first line wins and later ones are
									// ignored.
									if ( !this.langCache.ContainsKey(key)) 
									{
										AbbyyLangObj langObj = new AbbyyLangObj(key, langStr, abbyyLang);
										this.langCache.Add(key, langObj);
									}
								}
							}
						}
						line = sr.ReadLine();
					}
				}
				catch 
				{
				}
			}
		}
		#endregion

		#region InnerClasses		
		internal class AbbyyLangObj 
		{
			internal AbbyyLangObj (string inId, string inName, string inAbbyyName) 
			{
				this.id = inId;
				this.name = inName;
				this.abbyyName = inAbbyyName;
			}

			public string id;
			public string name;
			public string abbyyName;

			public override string ToString()
			{
				return name;
			}
		}
		#endregion 
	}
}
