/*
 * Describes one speech voice: its identity (Id and Version), its display names in several
 * application languages, its installed state and, for voices read from disk, its lingware files. A
 * voice is built either from an ApplicationInfoObject or from a .pil/.dat file pair, where the
 * .dat file's key=value lines supply the names. Equality and hashing use only Id and Version.
 * getReadableName picks the name for the current application language, and these readable names
 * are the strings the voice-selection UI shows and matches on.
 */
using System;
using System.Linq;
using System.IO;
using static BelleNex.GUI_logic.Settings;
using QuanoRex.Util;

namespace BelleNex.Util
{
    [Serializable]
    public class VoiceInfo : SVOX.SVOXLanguage
    {

        public string Id = "";
        public string Version = "";
        public ApplicationInfoObject AppInfoObj = null;
        public bool Installed = false;

        /// <summary>
        /// These are the paths of the voice's .pil and .dat files. They are set only by the
        /// file-based constructor, and the lingware getters need PilFile to be non-null because
        /// FileInfo rejects a null path.
        /// </summary>
        public string PilFile;
        public string DatFile;
        public string Name_en;
        public string Name_sv;
        public string Name_it;
        public string Name_fr;
        public string Name_es;
        public string Name_de;
        public string Name_ko;
        public string Name_ru;

        public VoiceInfo()
        {
            
        }

        public VoiceInfo(ApplicationInfoObject inAppInfoObj, bool inInstalled)
        {
            this.Installed = inInstalled;
            SetInfo(inAppInfoObj);
        }

        /// <summary>
        /// PilFile and DatFile are assigned before SetInfo runs, because SetInfo reads the PilFile
        /// field for the Id and for the fallback name.
        /// </summary>
        public VoiceInfo(string inPilFile, string inDatFile, bool inInstalled)
        {
            this.PilFile = inPilFile;
            this.DatFile = inDatFile;
            this.Installed = inInstalled;
            SetInfo(DatFile, PilFile);
        }

        private void SetInfo(ApplicationInfoObject inAppInfoObj)
        {
            // A null info object leaves all names null and Id and Version empty, so
            // getReadableName then returns null.
            if (inAppInfoObj != null)
            {
                this.Name_en = inAppInfoObj.Name_en;
                this.Name_sv = inAppInfoObj.Name_sv;
                this.Name_fr = inAppInfoObj.Name_fr;
                this.Name_de = inAppInfoObj.Name_de;
                this.Name_it = inAppInfoObj.Name_it;
                this.Name_es = inAppInfoObj.Name_es;
                this.Name_ru = inAppInfoObj.Name_en;
                this.Name_ko = inAppInfoObj.Name_en;
                this.Id = inAppInfoObj.Id;
                this.Version = inAppInfoObj.Version;
            }
        } 

        private void SetInfo(string inDatFile, string inPilFile)
        {
            char[] splitTag = { '=' };
            // Voices built from files use the .pil path as Id and a fixed Version of "0", so two
            // instances from the same path are Equal.
            Id = PilFile;
            Version = "0";


            // The .dat file is loaded
            if (inDatFile != null && File.Exists(inDatFile))
            {
                string[] fileLines = File.ReadAllLines(inDatFile);

                // Only lines longer than one character, not starting with '#' and containing '='
                // are parsed. The split stops at the first '=', so "Name_DE=Deutsch" sets Name_de
                // to "Deutsch" and "name_en=A=B" sets Name_en to "A=B". Empty parts are dropped,
                // so "name_en=" or "=x" yields one part and is skipped. Tags are compared
                // lower-cased, values are kept as they are, and unknown tags are ignored.
                foreach (string line in fileLines)
                {
                    if (line != null && line.Length > 1)
                    {
                        if (!line[0].Equals('#') && line.Contains('='))
                        {
                            string[] splits = line.Split(splitTag, 2, StringSplitOptions.RemoveEmptyEntries);
                            if (splits != null && splits.Length == 2)
                            {
                                string tag = splits[0].ToLower();
                                string val = splits[1];
                                if (tag.Equals("name_en"))
                                {
                                    this.Name_en = val;
                                }
                                else if (tag.Equals("name_it"))
                                {
                                    this.Name_it = val;
                                }
                                else if (tag.Equals("name_sv"))
                                {
                                    this.Name_sv = val;
                                }
                                else if (tag.Equals("name_fr"))
                                {
                                    this.Name_fr = val;
                                }
                                else if (tag.Equals("name_de"))
                                {
                                    this.Name_de = val;
                                }
                                else if (tag.Equals("name_es"))
                                {
                                    this.Name_es = val;
                                }
                                else if (tag.Equals("name_ru"))
                                {
                                    this.Name_ru = val;
                                }
                                else if (tag.Equals("name_ko"))
                                {
                                    this.Name_ko = val;
                                }
                            }
                        }
                    }
                }

            }
            else
            {
                // Without a readable .dat file, the .pil path itself becomes the English name,
                // which is what getReadableName falls back to.
                Name_en = PilFile;
            }
        }

        public override System.String ToString()
        {
            return getReadableName();
        }

        /// <summary>
        /// Equals compares Id and Version, so the hash comes from both as well.
        /// </summary>
        public override int GetHashCode()
        {
            return (Id + "|" + Version).GetHashCode();
        }
        public override bool Equals(Object obj)
        {
            // Only another VoiceInfo with equal Id and Version matches; null, other types, and a
            // null Id or Version on this instance give false.
            bool res = false;
            if (obj != null &&
                obj is VoiceInfo &&
                this.Id != null && this.Id.Equals(((VoiceInfo)obj).Id) &&
                this.Version != null && this.Version.Equals(((VoiceInfo)obj).Version))
            {
                res = true;
            }
            return res;
        }

        public string getLingwarePath()
        {
            // For a PilFile of C:\v\en.pil this returns C:\v\ with its trailing backslash, and
            // getLingwareMainFile returns en.pil.
            FileInfo fi = new FileInfo(this.PilFile);
            return fi.DirectoryName + @"\";
        }
        public string getLingwareMainFile()
        {
            FileInfo fi = new FileInfo(this.PilFile);
            return fi.Name;
        }

        public string getReadableName()
        {
            // Starts from the English name, which languages without a case below keep.
            string readableName = this.Name_en;
            switch (MainWindow.CurAppSettings.ApplicationLanguage)
            {
                case (int)Constants.TextLanguage.de: //German
                    readableName = this.Name_de;
                    break;
                case (int)Constants.TextLanguage.it: //italian
                    readableName = this.Name_it;
                    break;
                case (int)Constants.TextLanguage.fr: //french
                    readableName = this.Name_fr;
                    break;
                case (int)Constants.TextLanguage.sv: //swedish
                    readableName = this.Name_sv;
                    break;
                case (int)Constants.TextLanguage.es: //spanish
                    readableName = this.Name_es;
                    break;
                case (int)Constants.TextLanguage.ru: //russian
                    readableName = this.Name_ru;
                    break;
                case (int)Constants.TextLanguage.ko: //korean
                    readableName = this.Name_ko;
                    break;
               
                default:
                    break;
            }

            // A missing or empty name for the selected language falls back to Name_en. A voice
            // whose .dat file sets only name_en therefore shows that name in every language.
            if (readableName == null || readableName.Length == 0)
            {
                readableName = this.Name_en;
            }

            return readableName;
        }

  

    }
}
