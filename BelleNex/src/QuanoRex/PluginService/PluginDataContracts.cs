/*
 * Declares the data carried through the plugin service: a scanned-text message, a connection
 * result, an input language entry and a per-client settings record. The client record holds read
 * mode, text separator, function button behavior, an input language list and several on/off flags.
 * Its constructor sets fixed defaults, and it compares equal to another record by name alone.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using BelleNex;
using System.Runtime.Serialization;
using QuanoRex.Util;

namespace QuanoRex.PluginService
{
    /// <summary>
    /// Carries the text produced by a scan.
    /// </summary>
    [DataContract]
    public class QuanoRexMessage
    {
        String scannedText;
        [DataMember]
        public string ScannedText
        {
            get { return scannedText; }
            set { scannedText = value; }
        }
        
    }

    public class QuanoRexConnectionResult
    {
        QuanoRexConnectionStatus status;
        [DataMember]
        public QuanoRexConnectionStatus Status
        {
            get { return status; }
            set { status = value; }
        }
    }


    /// <summary>
    /// One input language, pairing a numeric id with a language string.
    /// </summary>
    [DataContract]
    public class QuanoRexInputLanguage
    {
        private int id;

        [DataMember]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        private string language;

        [DataMember]
        public string Language
        {
            get { return language; }
            set { language = value; }
        }
    }


    /// <summary>
    /// Per-client settings record; identity is the Name, so two instances with the same Name but
    /// different settings count as one for Equals, List.Contains or a dictionary key.
    /// </summary>
    [DataContract]
    public class QuanoRexClient
    {
        private String name;
        [DataMember]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        private String assemblyPath;
        [DataMember]
        public String AssemblyPath
        {
            get { return assemblyPath; }
            set { assemblyPath = value; }
        }

        private ReadMode readMode;
        [DataMember]
        public ReadMode ReadMode
        {
            get { return readMode; }
            set { readMode = value; }
        }

        private TextStrokeSeparatorMode textSeparatorMode;
        [DataMember]
        public TextStrokeSeparatorMode TextSeparatorMode
        {
            get { return textSeparatorMode; }
            set { textSeparatorMode = value; }
        }

        private FunctionButtonMode functionButtonMode;
        [DataMember]
        public FunctionButtonMode FunctionButtonMode
        {
            get { return functionButtonMode; }
            set { functionButtonMode = value; }
        }

        private string functionButtonString;
        [DataMember]
        public string FunctionButtonString
        {
            get { return functionButtonString; }
            set { functionButtonString = value; }
        }

       
        private List<QuanoRexInputLanguage> inputLanguages;

        
        [DataMember]
        public List<QuanoRexInputLanguage> InputLanguages
        {	 
	        get { return inputLanguages;}
	        set { inputLanguages = value;}
        }

        private bool playFailSound;
        [DataMember]
        public bool PlayFailSound
        {
            get { return playFailSound; }
            set { playFailSound = value; }
        }

        private bool showScanSplashWindow;
        [DataMember]
        public bool ShowScanSplashWindow
        {
            get { return showScanSplashWindow; }
            set { showScanSplashWindow = value; }
        }

        private bool disableSettingsInPrisaRexUI;
        [DataMember]
        public bool DisableSettingsInPrisaRexUI
        {
            get { return disableSettingsInPrisaRexUI; }
            set { disableSettingsInPrisaRexUI = value; }
        }

        private bool disableButtonHandlingInPrisaRex;
        [DataMember]
        public bool DisableButtonHandlingInPrisaRex
        {
            get { return disableButtonHandlingInPrisaRex; }
            set { disableButtonHandlingInPrisaRex = value; }
        }

        /// <summary>
        /// Throws when either Name is null. The constructor sets it to empty, but deserialization
        /// or a setter can still make it null. GetHashCode matches this by hashing Name alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
            {
                return false;
            }

            QuanoRexClient client = (QuanoRexClient)obj;
            // String equality here is ordinal and case-sensitive; for example the names Notes and
            // notes are different clients.
            if (client.Name.Equals(this.Name)) return true;
            return false;
        }

        public override int GetHashCode()
        {
            // Hashing the name alone gives equal clients equal hash codes; a null name hashes to
            // 0.
            return name == null ? 0 : name.GetHashCode();
        }

    
        /// <summary>
        /// These defaults apply only when the constructor runs; DataContractSerializer creates
        /// instances without calling it, so members missing from incoming data stay null or false,
        /// for example PlayFailSound false.
        /// </summary>
        public QuanoRexClient()
        {
            name = "";
            readMode = new ReadMode(ReadMode.QuanoRexReadingMode.TEXTANDDIGITS);
            textSeparatorMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.NOTHING);
            readMode = new ReadMode(ReadMode.QuanoRexReadingMode.TEXTANDDIGITS);
            functionButtonMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.ENTER);
            //DEFAULT
            readMode.Mode = ReadMode.QuanoRexReadingMode.TEXTANDDIGITS;
            textSeparatorMode.Mode = TextStrokeSeparatorMode.TextStrokeSeparator.NOTHING;
            functionButtonMode.Mode = FunctionButtonMode.FunctionButtonBehavior.ENTER;
            functionButtonString = "";
            // An empty list rather than null, so callers can add languages without a null check.
            inputLanguages = new List<QuanoRexInputLanguage>();
            // Fail sound and splash window start on and both disable flags start off, so a new
            // client disables nothing.
            playFailSound = true; //default Yes
            showScanSplashWindow = true;
            disableSettingsInPrisaRexUI = false;
            disableButtonHandlingInPrisaRex = false;
        }
    }
}
