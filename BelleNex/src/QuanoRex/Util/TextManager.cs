using System;
using System.Collections;
using System.IO;
using System.Windows;

namespace QuanoRex.Util
{
	/// <summary>
	/// Class that handles languages strings in the application and deliver the
	/// strings to the potential client.
	/// </summary>
	public class TextManager
	{
		private TextManager()
		{
			currentLang = Constants.TextLanguage.none;
			textCache = new Hashtable();

		}

		/// <summary>
		/// Get a Singleton instance
		/// </summary>
		/// <returns>A Singleton instance of this class</returns>
		public static TextManager GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Set the language use for the UI
		/// </summary>
		/// <param name="inLang">The language to use</param>
		public void SetLanguage(Constants.TextLanguage inLang)
		{
			//Avoid reloading text file if language is same
			if (inLang != currentLang)
			{
				currentLang = inLang;
				ReloadLangCache();
			}
		}

		/// <summary>
		/// Get a text string from a given Id
		/// </summary>
		/// <param name="id">The Id</param>
		/// <returns>The string for the given Id</returns>
		public string GetText(string id)
		{
			string txt;

			try
			{
				// Try to find the exact language id
				txt = (String)textCache[id.ToUpper()];
				if (txt == null)
				{
					// Try to find the language id in the English file
					txt = GetEnglishText(id.ToUpper());

					if (txt == null)
					{
						// Nothing matched, use the id string as text
						txt = id;
					}
				}

				if (txt != null && txt.Length > 0)
				{
					// Language files store line breaks as the two characters backslash and n. For
					// example, "Line1\nLine2" becomes two lines.
					txt = txt.Replace("\\n", System.Environment.NewLine);
				}
			}
			catch
			{
				// Any failure returns the raw id, so the UI shows the key instead of throwing.
				txt = id;
			}
			return txt;
		}

		/// <summary>
		/// Method that reloads the language cache, where language strings
		/// are stored.
		/// </summary>
		public void ReloadLangCache()
		{
			StringReader txtreader = null;

			// The cache is cleared before the language check, so the none language leaves an empty
			// cache. In that case every lookup falls through to the English file.
			textCache.Clear();

			if (currentLang == Constants.TextLanguage.none)
			{
				return;
			}

			// Open text file and fill in to the hash table
            switch (currentLang)
            {
                case Constants.TextLanguage.sv:
                    txtreader = new StringReader(BelleNex.Properties.Resources.lang_sv);
                    break;

                case Constants.TextLanguage.fr:
                    txtreader = new StringReader(BelleNex.Properties.Resources.lang_fr);
                    break;

                case Constants.TextLanguage.de:
                    txtreader = new StringReader(BelleNex.Properties.Resources.lang_de);
                    break;

                case Constants.TextLanguage.es:
                    txtreader = new StringReader(BelleNex.Properties.Resources.lang_es);
                    break;

                case Constants.TextLanguage.it:
                    txtreader = new StringReader(BelleNex.Properties.Resources.lang_it);
                    break;

                case Constants.TextLanguage.ko:
                    txtreader = new StringReader(BelleNex.Properties.Resources.lang_ko);
                    break;

                case Constants.TextLanguage.ru:
                    txtreader = new StringReader(BelleNex.Properties.Resources.lang_ru);
                    break;

                default:
                    txtreader = new StringReader(BelleNex.Properties.Resources.lang_en);
                    break;
            }

			try
			{
				string line = txtreader.ReadLine();

				while (line != null)
				{
					char[] sep = { '=' };
					// Lines starting with #, ;, // or "rem " in any case are comments. A real key that
					// begins with "rem", such as "REMOVE_X", is still read.
					if (!line.StartsWith("#") && !line.ToLower().StartsWith("rem ") && !line.StartsWith(";") && !line.StartsWith("//"))
					{
						// The line is split only at the first '=', so text may contain '='. For
						// example, "A=b=c" gives id "A" and text "b=c".
						string[] items = line.Split(sep, 2);
						if (items.Length == 2)
						{
							string id = items[0];
							string text = items[1];

							// The first definition of an id wins, and later duplicates are
							// ignored. Ids are not trimmed, so "KEY =x" is stored as "KEY ".
							if (!textCache.ContainsKey(id.ToUpper()))
							{
								textCache.Add(id.ToUpper(), text);
							}
						}
					}
					line = txtreader.ReadLine();
				}
			}
			catch
			{
				// DataSet doesn't match expected format.
				// If this occurs, the language file is out of sync
			}
            // The reader is closed only after the loop, whether or not parsing failed. A parse
            // error keeps whatever entries were read before it.
            if (txtreader != null)
            {
                txtreader.Close();
                txtreader.Dispose();
            }
		}

		/// <summary>
		/// Help function to get the _EN language value for the given id
		/// </summary>
		/// <param name="inTextId">Get text for this id</param>
		/// <returns>The text string</returns>
		private string GetEnglishText(string inTextId)
		{
			// The English file is read and scanned again on every cache miss; the English text is
			// not cached.
			return PrivateGetTextBeforeInit(inTextId, Constants.TextLanguage.en);
		}

		/// <summary>
		/// Looks up a text id directly in the language file of the given language.
		/// </summary>
		/// <param name="inTextId">Get text for this id</param>
		/// <param name="inLang">The language file to search</param>
		/// <returns>The text string, or null if not found</returns>
        private static string PrivateGetTextBeforeInit(string inTextId, Constants.TextLanguage inLang)
        {
            // The id is upper-cased and ids in the file are upper-cased to compare, as the cache
            // stores them.
            inTextId = inTextId.ToUpper();

            string text = null;

            try
            {
                StringReader txtreader;

                switch (inLang)
                {
                    case Constants.TextLanguage.sv:
                        txtreader = new StringReader(BelleNex.Properties.Resources.lang_sv);
                        break;

                    case Constants.TextLanguage.fr:
                        txtreader = new StringReader(BelleNex.Properties.Resources.lang_fr);
                        break;

                    case Constants.TextLanguage.de:
                        txtreader = new StringReader(BelleNex.Properties.Resources.lang_de);
                        break;

                    case Constants.TextLanguage.es:
                        txtreader = new StringReader(BelleNex.Properties.Resources.lang_es);
                        break;

                    case Constants.TextLanguage.it:
                        txtreader = new StringReader(BelleNex.Properties.Resources.lang_it);
                        break;

                    case Constants.TextLanguage.ko:
                        txtreader = new StringReader(BelleNex.Properties.Resources.lang_ko);
                        break;

                    // There is no Russian case here, so Russian lookups through this method read
                    // the English file.
                    default:
                        txtreader = new StringReader(BelleNex.Properties.Resources.lang_en);
                        break;
                }

                string line = txtreader.ReadLine();

                while (line != null)
                {
                    char[] sep = { '=' };
                    if (!line.StartsWith("#") && !line.ToLower().StartsWith("rem ") && !line.StartsWith(";") && !line.StartsWith("//"))
                    {
                        string[] items = line.Split(sep, 2);
                        if (items.Length == 2)
                        {
                            string id = items[0];

                            // A linear scan that stops at the first match, which is the same
                            // first-wins rule the cache uses.
                            if (id != null && id.ToUpper().Equals(inTextId))
                            {
                                text = items[1];
                                break;
                            }

                        }
                    }
                    line = txtreader.ReadLine();
                }
                txtreader.Close();
                txtreader.Dispose();
            }
            catch
            {
                // DataSet did not match expected format.
                // If this occurs, the language file is out of sync
                text = null;
            }

            return text;
        }

		/// <summary>
		/// The instance is created eagerly when the type initializes, with no language set. Until
		/// SetLanguage is called, texts come only from the English fallback.
		/// </summary>
		private static TextManager instance = new TextManager();

		private Constants.TextLanguage currentLang;
		private Hashtable textCache;
	}
}
