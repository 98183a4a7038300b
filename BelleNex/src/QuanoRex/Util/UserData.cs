/*
 * Works out and caches the per-user and machine-wide data folders from the WinForms application
 * data paths, and maps culture or input-language codes to lists of language names. Each path
 * getter reads Application.UserAppDataPath or Application.CommonAppDataPath, usually trims the
 * last segment, adds a trailing separator and keeps the result in a static field so later calls
 * skip the work. The file and voices helpers build on those getters. On the language side,
 * GetWindowsCultureLangForAbbyy reads the current input language. SetInputLang then turns each
 * resulting name into an id through AbbyyLangManager and appends it to the shared static InputLang
 * list.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Reflection;

namespace QuanoRex.Util
{
    public class UserData
    {
        /// <summary>
        /// There is one cache per getter. Each starts null, is filled on that getter's first call
        /// and is then returned unchanged for the rest of the process, since nothing here clears
        /// it. Stored values always end in a separator, so a filled cache is never null or empty.
        /// </summary>
        private static string cachedUserDataPath;
        private static string cachedUserDataPathIncVersion;
        private static string cachedUserDataPathExcVersion;
        private static string cachedAppDataPath;
		private static string cachedCommonAppDataPath;
		private static string cachedOldAppDataPath; 

        /// <summary>
        /// Returns the user application data folder one level up, without the last segment of
        /// Application.UserAppDataPath. For example, C:\Root\Company\Product\Version splits into
        /// five parts; since 5 &gt; 3, the first four are joined back into C:\Root\Company\Product
        /// and a separator is added.
        /// </summary>
        public static string GetUserDataPath() {
            if(cachedUserDataPath != null) {
                return cachedUserDataPath;
            }

            string path = Application.UserAppDataPath;
            string[] sa = path.Split( Path.DirectorySeparatorChar );
            string sep = Path.DirectorySeparatorChar.ToString();
            // A path with three or fewer segments is kept whole rather than trimmed; C:\X\Y has
            // three parts and comes back as C:\X\Y\.
            if(sa.Length > 3) {
                // This joins the first Length - 1 parts, so only the final element is dropped. If
                // the source path ended in a separator, that final element would be empty and the
                // real last folder would stay in place.
                path = String.Join( sep, sa,
                    0, sa.Length - 1 );
            }
            
            // Callers append file names directly, so every path getter returns a value ending in
            // the separator. The cache is set only once the path is whole.
            cachedUserDataPath = path + Path.DirectorySeparatorChar;

            return cachedUserDataPath;
        }

        /// <summary>
        /// Also drops the last segment of Application.UserAppDataPath, but by cutting at the last
        /// separator instead of counting parts. Even a two-segment path is trimmed: C:\Product has
        /// its separator at index 2, so it becomes C: plus a separator.
        /// </summary>
        public static string GetUserDataPathExcVersion() {
            if(cachedUserDataPathExcVersion != null) {
                return cachedUserDataPathExcVersion;
            }
            
           string path = Application.UserAppDataPath;
           if(path != null && path.Length > 0) {
               int index = path.LastIndexOf( Path.DirectorySeparatorChar );
               // An index of 0 (the only separator leads the path) or -1 (no separator at all)
               // leaves nothing before it to keep, so the full path is used with a separator
               // appended.
               if(index > 0) {
                   cachedUserDataPathExcVersion = path.Substring(0, index) +  Path.DirectorySeparatorChar;
               }
               else {
                   cachedUserDataPathExcVersion = Application.UserAppDataPath + Path.DirectorySeparatorChar;
               }
           } else {
               // For a null or empty path the result is the separator alone, because concatenating
               // a null or empty string with a char yields just that char.
               cachedUserDataPathExcVersion = Application.UserAppDataPath + Path.DirectorySeparatorChar;
           }

           return cachedUserDataPathExcVersion;
        }

        /// <summary>
        /// Keeps Application.UserAppDataPath whole, last segment included, e.g.
        /// C:\Root\Company\Product\Version\. It is the only user path getter here that trims
        /// nothing.
        /// </summary>
        public static string GetUserDataPathIncVersion() {
            if(cachedUserDataPathIncVersion != null) {
                return cachedUserDataPathIncVersion;
            }
            
            string path = Application.UserAppDataPath;            
            cachedUserDataPathIncVersion = path + Path.DirectorySeparatorChar;
            
            return cachedUserDataPathIncVersion;
        }
        
        /// <summary>
        /// Derived from Application.UserAppDataPath with the same more-than-three-parts trim as
        /// GetUserDataPath, but cached in its own field, so the two are computed and stored
        /// separately.
        /// </summary>
        public static string GetAppDataPath() {
            if(cachedAppDataPath != null) {
                return cachedAppDataPath;
            }

            string path = Application.UserAppDataPath;
            string[] sa = path.Split( Path.DirectorySeparatorChar );
            string sep = Path.DirectorySeparatorChar.ToString();
            if(sa.Length > 3) {
                path = String.Join( sep, sa,
                    0, sa.Length - 1 );
            }
            
            cachedAppDataPath = path +  Path.DirectorySeparatorChar;

            return cachedAppDataPath;
        }

        /// <summary>
        /// Builds the settings file path inside the trimmed user data folder. It relies on
        /// GetUserDataPath ending in a separator, so the file name is appended with no joining
        /// step.
        /// </summary>
        public static string GetUserIniFilePath() {
            return GetUserDataPath() + "prisarex.ini";
        }
        
        /// <summary>
        /// Sits in the same folder as the ini file, since both build on GetUserDataPath.
        /// </summary>
        public static string GetDebugFilePath() {
            return GetUserDataPath() + "prisarex_debug.txt";
        }

        /// <summary>
        /// Machine-wide counterpart of GetUserDataPath: Application.CommonAppDataPath with its last
        /// segment trimmed when it has more than three parts. For example,
        /// C:\ProgramData\Company\Product\Version becomes C:\ProgramData\Company\Product\.
        /// </summary>
        public static string GetCommonAppDataPath() {
            if(cachedCommonAppDataPath != null) {
                return cachedCommonAppDataPath;
            }

            string path = Application.CommonAppDataPath;
            string[] sa = path.Split( Path.DirectorySeparatorChar );
            string sep = Path.DirectorySeparatorChar.ToString();
            if(sa.Length > 3) {
               path = String.Join( sep, sa,
                    0, sa.Length - 1 );
            }
            
            cachedCommonAppDataPath = path +  Path.DirectorySeparatorChar;

            return cachedCommonAppDataPath;
        }

        /// <summary>
        /// Rebuilds the common data folder under a fixed parent folder name, keeping the product
        /// segment and dropping the last one.
        /// </summary>
        public static string GetOldAppDataPath() {
            if(cachedOldAppDataPath != null) {
                return cachedOldAppDataPath;
            }

            string path = Application.CommonAppDataPath;
            string[] sa = path.Split( Path.DirectorySeparatorChar );
            string sep = Path.DirectorySeparatorChar.ToString();
            if(sa.Length > 3) {
                // Index Length - 3 is the third segment from the end. In
                // C:\ProgramData\Company\Product\Version (five parts) that is index 2, Company,
                // which is overwritten with the fixed name before the last part is dropped, giving
                // C:\ProgramData\<fixed name>\Product\. Because Length is at least 4 here, the
                // index is never 0, so the drive part is untouched. Paths of three or fewer parts
                // skip both steps and keep their original parent.
                sa[ sa.Length - 3 ] = "Example Works";
                path = String.Join( sep, sa,
                    0, sa.Length - 1 );
            }
            
            cachedOldAppDataPath = path +  Path.DirectorySeparatorChar;

            return cachedOldAppDataPath;
        }



        /// <summary>
        /// Voice data sits in a lingware subfolder of the trimmed common data path, returned with a
        /// trailing separator like the other folders.
        /// </summary>
        public static string GetVoicesBasePath() {
            return ( GetCommonAppDataPath() + "lingware" + Path.DirectorySeparatorChar);
            
        }

        /// <summary>
        /// Points to the same lingware subfolder, but under GetOldAppDataPath, i.e. the layout with
        /// the fixed parent folder name.
        /// </summary>
        public static string GetOldVoicesBasePath() {
            return ( GetOldAppDataPath() + "lingware" + Path.DirectorySeparatorChar);
            
        }
        
        // c.f. CULTURE_INVARIANT(0x007f)
        public static System.Collections.Generic.IList<string> LCID_To_AbbyyLang(int LCID) {
            // Turns the LCID into a CultureInfo and maps its two-letter ISO code to one or more
            // language names. A code with several script or regional forms yields several names:
            // "sr" gives SerbianCyrillic then SerbianLatin, and "lb" gives GermanLuxembourg,
            // German and GermanNewSpelling. The returned list is never empty. An LCID the platform
            // does not recognise makes the CultureInfo constructor throw before any mapping takes
            // place.
            System.Collections.Generic.IList<string> retList = new System.Collections.Generic.List<string>();

            //LCIDがinvariant culture()であれば、culture.TwoLetterISOLanguageNameは"iv"になる。
            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(LCID);
            //Source: http://msdn.microsoft.com/en-us/library/ms533052(v=vs.85).aspx
            if(culture != null) {
                // Only the language part of the culture is used, so regional variants of one
                // language map to the same names.
                String langCode = culture.TwoLetterISOLanguageName;

                switch(langCode) {
                    case "sv":
                        retList.Add("Swedish"); break;
                    case "it":
                        retList.Add("Italian"); break;
                    case "fr":
                        retList.Add("French"); break;
                    case "es":
                        retList.Add("Spanish"); break;
                    case "de":
                        retList.Add("German"); retList.Add("GermanNewSpelling"); break;
                    case "en":
                        retList.Add("English"); break;
                    // Here "no" gives only Norwegian, while GetWindowsCultureLangForAbbyy expands
                    // it to all three Norwegian names.
                    case "no":
                        retList.Add("Norwegian"); break;
                    case "nb":
                        retList.Add("NorwegianBokmal"); break;
                    case "nn":
                        retList.Add("NorwegianNynorsk"); break;
                    case "da":
                        retList.Add("Danish"); break;
                    case "fi":
                        retList.Add("Finnish"); break;
                    case "ru":
                        retList.Add("Russian"); break;
                    case "bg":
                        retList.Add("Bulgarian"); break;
                    case "ca":
                        retList.Add("Catalan"); break;
                    case "hr":
                        retList.Add("Croatian"); break;
                    case "cs":
                        retList.Add("Czech"); break;
                    case "nl":
                        retList.Add("Dutch"); retList.Add("DutchBelgian"); break;
                    case "et":
                        retList.Add("Estonian"); break;
                    case "el":
                        retList.Add("Greek"); break;
                    case "hu":
                        retList.Add("Hungarian"); break;
                    case "lv":
                        retList.Add("Latvian"); break;
                    case "lt":
                        retList.Add("Lithuanian"); break;
                    case "pl":
                        retList.Add("Polish"); break;
                    case "pt":
                        retList.Add("PortugueseStandard"); break;
                    case "ro":
                        retList.Add("Romanian"); retList.Add("RomanianMoldavia"); break;
                    case "sk":
                        retList.Add("Slovak"); break;
                    case "tt":
                        retList.Add("Tatar"); break;
                    case "tr":
                        retList.Add("Turkish"); break;
                    case "uk":
                        retList.Add("Ukrainian"); break;
                    case "ab":
                        retList.Add("Abkhaz"); break;
                    case "af":
                        retList.Add("Afrikaans"); break;
                    case "sq":
                        retList.Add("Albanian"); break;
                    case "ay":
                        retList.Add("Aymara"); break;
                    case "az":
                        retList.Add("AzeriCyrillic"); retList.Add("AzeriLatin"); break;
                    case "ba":
                        retList.Add("Bashkir"); break;
                    case "eu":
                        retList.Add("Basque"); break;
                    case "be":
                        retList.Add("Belarusian"); break;
                    case "br":
                        retList.Add("Breton"); break;
                    case "ch":
                        retList.Add("Chamorro"); break;
                    case "ce":
                        retList.Add("Chechen"); break;
                    case "cv":
                        retList.Add("Chuvash"); break;
                    case "kg":
                        retList.Add("Kongo"); break;
                    case "co":
                        retList.Add("Corsican"); break;
                    case "fj":
                        retList.Add("Fijian"); break;
                    case "fy":
                        retList.Add("Frisian"); break;
                    case "gl":
                        retList.Add("Galician"); break;
                    case "lg":
                        retList.Add("Ganda"); break;
                    case "lb":
                        retList.Add("GermanLuxembourg"); retList.Add("German"); retList.Add("GermanNewSpelling"); break;
                    case "ha":
                        retList.Add("Hausa"); break;
                    case "is":
                        retList.Add("Icelandic"); break;
                    case "id":
                        retList.Add("Indonesian"); break;
                    case "ga":
                        retList.Add("Irish"); break;
                    case "kk":
                        retList.Add("Kazakh"); break;
                    case "ki":
                        retList.Add("Kikuyu"); break;
                    case "ku":
                        retList.Add("Kurdish"); break;
                    case "la":
                        retList.Add("Latin"); break;
                    case "lu":
                        retList.Add("Luba"); break;
                    case "mk":
                        retList.Add("Macedonian"); break;
                    case "mg":
                        retList.Add("Malagasy"); break;
                    case "ms":
                        retList.Add("Malay"); break;
                    case "mt":
                        retList.Add("Maltese"); break;
                    case "mn":
                        retList.Add("Mongol"); break;
                    case "ny":
                        retList.Add("Nyanja"); break;
                    case "os":
                        retList.Add("Ossetic"); break;
                    case "qu":
                        retList.Add("Quechua"); break;
                    case "rn":
                        retList.Add("Rundi"); break;
                    case "sm":
                        retList.Add("Samoan"); break;
                    case "gd":
                        retList.Add("GaelicScottish"); break;
                    case "sr":
                        retList.Add("SerbianCyrillic"); retList.Add("SerbianLatin"); break;
                    case "sn":
                        retList.Add("Shona"); break;
                    case "so":
                        retList.Add("Somali"); break;
                    case "st":
                        retList.Add("Sotho"); break;
                    case "su":
                        retList.Add("Sunda"); break;
                    case "sw":
                        retList.Add("Swahili"); break;
                    case "tl":
                        retList.Add("Tagalog"); break;
                    case "ty":
                        retList.Add("Tahitian"); break;
                    case "tg":
                        retList.Add("Tajik"); break;
                    case "tn":
                        retList.Add("Tswana"); break;
                    case "tk":
                        retList.Add("Turkmen"); break;
                    case "uz":
                        retList.Add("UzbekCyrillic"); retList.Add("UzbekLatin"); break;
                    case "cy":
                        retList.Add("Welsh"); break;
                    case "wo":
                        retList.Add("Wolof"); break;
                    case "xh":
                        retList.Add("Xhosa"); break;
                    case "zu":
                        retList.Add("Zulu"); break;
                    // Unlisted codes such as "ja" or "ko" get a single empty-string entry rather
                    // than English; GetWindowsCultureLangForAbbyy falls back to English instead.
                    default:
                        retList.Add(""); break;
                } // switch
            }
            return retList;

        }
        /// <summary>
        /// Shared by the whole process and starts empty. SetInputLang appends to it without
        /// clearing it, so calling SetInputLang again adds the same ids a second time.
        /// </summary>
        private static System.Collections.Generic.List<int> inputLang = new System.Collections.Generic.List<int>();

        public static System.Collections.Generic.List<int> InputLang {
            get {
                return inputLang;
            }
            // Assigning replaces the whole list reference; code still holding the previous list
            // keeps the old one.
            set {
                inputLang = value;
            }
        }

        /// <summary>
        /// Fills InputLang from the current input language. Each name from
        /// GetWindowsCultureLangForAbbyy is looked up in AbbyyLangManager, and names that come back
        /// as -1 are skipped. If none matched, the English id is added, so every call appends at
        /// least one id.
        /// </summary>
        public static void SetInputLang() {


            // Records whether any lookup matched; the English fallback runs only when every lookup
            // returned -1.
            bool isAdded = false;

            System.Collections.Generic.IList<string> langNames = GetWindowsCultureLangForAbbyy();


            foreach(string currentInputLanguage in langNames) {
                int intId = AbbyyLangManager.GetInstance().GetAbbyyIntId(currentInputLanguage);
                if(intId != -1) {
                    isAdded = true;
                    InputLang.Add(intId);
                }
            }

            if(!isAdded) {
                InputLang.Add(AbbyyLangManager.GetInstance().GetAbbyyIntId("English"));
            }

        }


        public static string GetAssemblyPath() {
            string thisPath = "";

            thisPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
            thisPath = thisPath.Replace("file:\\", "");

            return thisPath;
        }

        /// <summary>
        /// Reads the two-letter code of the active input language and maps it to language names
        /// much as LCID_To_AbbyyLang does. Every branch adds at least one name, so the list is
        /// never empty.
        /// </summary>
        public static System.Collections.Generic.IList<string> GetWindowsCultureLangForAbbyy() {
            string currentInputLanguage = "";
            System.Collections.Generic.IList<string> retList = new System.Collections.Generic.List<string>();

            // Prefers the WPF InputLanguageManager; when it is not available, the WinForms
            // Application.CurrentInputLanguage is read instead.
            if(System.Windows.Input.InputLanguageManager.Current != null) {
                System.Globalization.CultureInfo ci = System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage;
                currentInputLanguage = ci.TwoLetterISOLanguageName;//"ja"
            } else {
                currentInputLanguage = Application.CurrentInputLanguage.Culture.TwoLetterISOLanguageName; //"ja"
            }



            switch(currentInputLanguage) {
                // Korean maps to English here, whereas LCID_To_AbbyyLang has no "ko" case.
                case "ko":
                    retList.Add("English"); break;
                case "sv":
                    retList.Add("Swedish"); break;
                case "it":
                    retList.Add("Italian"); break;
                case "fr":
                    retList.Add("French"); break;
                case "es":
                    retList.Add("Spanish"); break;
                case "de":
                    retList.Add("German"); retList.Add("GermanNewSpelling"); break;
                case "en":
                    retList.Add("English"); break;
                // Plain "no" expands to all three Norwegian names, while "nb" and "nn" each give
                // only their own.
                case "no":
                    retList.Add("Norwegian"); retList.Add("NorwegianBokmal"); retList.Add("NorwegianNynorsk"); break;
                case "nb":
                    retList.Add("NorwegianBokmal"); break;
                case "nn":
                    retList.Add("NorwegianNynorsk"); break;
                case "da":
                    retList.Add("Danish"); break;
                case "fi":
                    retList.Add("Finnish"); break;
                case "ru":
                    retList.Add("Russian"); break;
                case "bg":
                    retList.Add("Bulgarian"); break;
                case "ca":
                    retList.Add("Catalan"); break;
                case "hr":
                    retList.Add("Croatian"); break;
                case "cs":
                    retList.Add("Czech"); break;
                case "nl":
                    retList.Add("Dutch"); retList.Add("DutchBelgian"); break;
                case "et":
                    retList.Add("Estonian"); break;
                case "el":
                    retList.Add("Greek"); break;
                case "hu":
                    retList.Add("Hungarian"); break;
                case "lv":
                    retList.Add("Latvian"); break;
                case "lt":
                    retList.Add("Lithuanian"); break;
                case "pl":
                    retList.Add("Polish"); break;
                case "pt":
                    retList.Add("PortugueseStandard"); break;
                case "ro":
                    retList.Add("Romanian"); retList.Add("RomanianMoldavia"); break;
                case "sk":
                    retList.Add("Slovak"); break;
                case "tt":
                    retList.Add("Tatar"); break;
                case "tr":
                    retList.Add("Turkish"); break;
                case "uk":
                    retList.Add("Ukrainian"); break;
                case "ab":
                    retList.Add("Abkhaz"); break;
                case "af":
                    retList.Add("Afrikaans"); break;
                case "sq":
                    retList.Add("Albanian"); break;
                case "ay":
                    retList.Add("Aymara"); break;
                case "az":
                    retList.Add("AzeriCyrillic"); retList.Add("AzeriLatin"); break;
                case "ba":
                    retList.Add("Bashkir"); break;
                case "eu":
                    retList.Add("Basque"); break;
                case "be":
                    retList.Add("Belarusian"); break;
                case "br":
                    retList.Add("Breton"); break;
                case "ch":
                    retList.Add("Chamorro"); break;
                case "ce":
                    retList.Add("Chechen"); break;
                case "cv":
                    retList.Add("Chuvash"); break;
                case "kg":
                    retList.Add("Kongo"); break;
                case "co":
                    retList.Add("Corsican"); break;
                case "fj":
                    retList.Add("Fijian"); break;
                case "fy":
                    retList.Add("Frisian"); break;
                case "gl":
                    retList.Add("Galician"); break;
                case "lg":
                    retList.Add("Ganda"); break;
                case "lb":
                    retList.Add("GermanLuxembourg"); retList.Add("German"); retList.Add("GermanNewSpelling"); break;
                case "ha":
                    retList.Add("Hausa"); break;
                case "is":
                    retList.Add("Icelandic"); break;
                case "id":
                    retList.Add("Indonesian"); break;
                case "ga":
                    retList.Add("Irish"); break;
                case "kk":
                    retList.Add("Kazakh"); break;
                case "ki":
                    retList.Add("Kikuyu"); break;
                case "ku":
                    retList.Add("Kurdish"); break;
                case "la":
                    retList.Add("Latin"); break;
                case "lu":
                    retList.Add("Luba"); break;
                case "mk":
                    retList.Add("Macedonian"); break;
                case "mg":
                    retList.Add("Malagasy"); break;
                case "ms":
                    retList.Add("Malay"); break;
                case "mt":
                    retList.Add("Maltese"); break;
                case "mn":
                    retList.Add("Mongol"); break;
                case "ny":
                    retList.Add("Nyanja"); break;
                case "os":
                    retList.Add("Ossetic"); break;
                case "qu":
                    retList.Add("Quechua"); break;
                case "rn":
                    retList.Add("Rundi"); break;
                case "sm":
                    retList.Add("Samoan"); break;
                case "gd":
                    retList.Add("GaelicScottish"); break;
                case "sr":
                    retList.Add("SerbianCyrillic"); retList.Add("SerbianLatin"); break;
                case "sn":
                    retList.Add("Shona"); break;
                case "so":
                    retList.Add("Somali"); break;
                case "st":
                    retList.Add("Sotho"); break;
                case "su":
                    retList.Add("Sunda"); break;
                case "sw":
                    retList.Add("Swahili"); break;
                case "tl":
                    retList.Add("Tagalog"); break;
                case "ty":
                    retList.Add("Tahitian"); break;
                case "tg":
                    retList.Add("Tajik"); break;
                case "tn":
                    retList.Add("Tswana"); break;
                case "tk":
                    retList.Add("Turkmen"); break;
                case "uz":
                    retList.Add("UzbekCyrillic"); retList.Add("UzbekLatin"); break;
                case "cy":
                    retList.Add("Welsh"); break;
                case "wo":
                    retList.Add("Wolof"); break;
                case "xh":
                    retList.Add("Xhosa"); break;
                case "zu":
                    retList.Add("Zulu"); break;
                // Any unlisted code, for example "ja", falls back to English, so SetInputLang
                // always has at least one name to look up.
                default:
                    retList.Add("English"); break;
            }
            return retList;
        }
    }
}
