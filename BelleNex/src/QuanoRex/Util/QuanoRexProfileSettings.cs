/*
 * Holds the settings of one user profile and saves and restores them through ISerializable under
 * fixed string keys. The deserializing constructor reads the older keys as required and fills
 * newer keys with defaults when they are missing, while GetObjectData always writes every key.
 * Most setters raise a dedicated change event of their own, while the shared PropertyChanged event
 * is raised only through FirePropertyChanged. Each mode setting is a small serializable class that
 * wraps one enum, and the reading languages fall back to UserData.InputLang whenever the list is
 * empty.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System;
using System.Collections.Generic;

namespace QuanoRex.Util
{
    /// <summary>
    /// QuanoRex Profile settings per user profiles.
    /// Stores user profile name, settings such as reading mode, textseparator, functionbutton mode and also supported read languages.
    /// </summary>
    /// 

    [Serializable]
    public class QuanoRexProfileSettings : INotifyPropertyChanged, ISerializable
    {
        /// <summary>
        /// Public monitor object that callers can lock on; nothing in this class locks it and it is
        /// not serialized.
        /// </summary>
        public object abbyy_lock = new object();
        #region Constructors


        #region Events
        /// <summary>
        /// Each of these dedicated events is raised by exactly one property setter, so a listener
        /// subscribes to the setting it cares about rather than filtering one shared event.
        /// </summary>
        public event PropertyChangedEventHandler PenReadModePropertyChanged;
        public event PropertyChangedEventHandler ButtonModePropertyChanged;
        public event PropertyChangedEventHandler TextSepModePropertyChanged;
        public event PropertyChangedEventHandler LangPropertyChanged;
        public event PropertyChangedEventHandler SoundPropertyChanged;
        public event PropertyChangedEventHandler SplashPropertyChanged;
        public event PropertyChangedEventHandler HyphenPropertyChanged;
        /// <summary>
        /// Raised only from FirePropertyChanged, never by the setters below.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public event PropertyChangedEventHandler DisableButtonHandlingPropertyChanged;
        public event PropertyChangedEventHandler DoubleClickModePropertyChanged;
        public event PropertyChangedEventHandler TTSEnabledPropertyChanged;
        #endregion

        #region Private members
        private string name;
        /// <summary>
        /// Persisted under the key "TextSepString" rather than a name matching this field, so that
        /// key string must stay as it is for existing saved data to load.
        /// </summary>
        private string funcBtnString;
        /// <summary>
        /// Holds integer language identifiers; an empty list is replaced by the current input
        /// languages the next time AbbyyReadingLangs is read.
        /// </summary>
        private List<int> abbyyReadingLangs;        
        private ReadMode readMode;
        private FunctionButtonMode buttonMode;
        private TextStrokeSeparatorMode textSepMode;
        private bool playSound;
        private bool showSplash;
        private bool removeTrailingHyphen;
        private bool disableButtonHandlingInPrisaRex;
        private bool isAddOnProfile;
        private bool hideSettingsInPrisaRexUI;
        private string addonAssemblyPath;
        private DoubleClickMode clickClickMode;
        private bool ttsEnabled;
        #endregion
        #region serializer
        /// <summary>
        /// Called by the formatter when a profile is deserialized. The keys read first are
        /// required: a missing one makes GetValue throw SerializationException, which the outer
        /// catch wraps.
        /// </summary>
        public QuanoRexProfileSettings(SerializationInfo info, StreamingContext context)
        {
            try
            {
                name = (string)info.GetValue("Name", typeof(string));
                funcBtnString = (string)info.GetValue("TextSepString", typeof(string));
                readMode = (ReadMode)info.GetValue("ReadMode", typeof(ReadMode));
                buttonMode = (FunctionButtonMode)info.GetValue("ButtonMode", typeof(FunctionButtonMode));
                textSepMode = (TextStrokeSeparatorMode)info.GetValue("TextSepMode", typeof(TextStrokeSeparatorMode));
                // The restored list may be empty; the property getter refills it on first read.
                abbyyReadingLangs = (List<int>)info.GetValue("ReadLangs", typeof(List<int>));
                playSound = (bool)info.GetValue("PlaySound", typeof(bool));
                showSplash = (bool)info.GetValue("ShowSplash", typeof(bool));

                // The three add-on keys share one try block, so if any of them is missing all
                // three fall back together. For example, data holding IsAddOnProfile = true but no
                // HideSettingsInPrisaRexUI key loads with isAddOnProfile reset to false.
                try
                {
                    isAddOnProfile = (bool)info.GetValue("IsAddOnProfile", typeof(bool));
                    hideSettingsInPrisaRexUI = (bool)info.GetValue("HideSettingsInPrisaRexUI", typeof(bool));
                    addonAssemblyPath = (string)info.GetValue("AddonAssemblyPath", typeof(string));
                }
                catch (SerializationException)
                {
                    //QuanoRexProfile isn't add-on by default
                    isAddOnProfile = false;
                    hideSettingsInPrisaRexUI = false;
                    addonAssemblyPath = "";
                }
                // Profiles saved without this key default to removing the hyphen, matching the
                // default constructor.
                try
                {
                    removeTrailingHyphen = (bool)info.GetValue("RemoveTrailingHyphen", typeof(bool));
                }
                catch
                {
                    removeTrailingHyphen = true;
                }

                try
                {
                    disableButtonHandlingInPrisaRex = (bool)info.GetValue("DisableButtonHandlingInPrisaRex", typeof(bool));
                }
                catch
                {
                    disableButtonHandlingInPrisaRex = false;
                }
                // When the key is absent a fresh DoubleClickMode is built. Its Mode would
                // otherwise be enum value 0, which is not a defined member, so it is set to
                // NOTHING explicitly.
                try
                {
                    clickClickMode = (DoubleClickMode)info.GetValue("ClickClickMode", typeof(DoubleClickMode));
                }
                catch
                {
                    clickClickMode = new DoubleClickMode();
                    clickClickMode.Mode = DoubleClickMode.DoubleClickBehavior.NOTHING;
                }

                // Each optional key has its own try block, so one missing key does not reset the
                // others.
                try
                {
                    ttsEnabled = (bool)info.GetValue("TTSEnabled", typeof(bool));
                }
                catch
                {
                    ttsEnabled = false;
                }




            }
            catch (Exception e)
            {
                // Any failure while reading the required keys above surfaces as QuanoRexException,
                // so callers loading profiles only need to catch that one type.
                throw new QuanoRexException("Failed to read properties file", e);
            }
        }

        /// <summary>
        /// Writes all fifteen keys, including the optional ones, so data saved here always loads
        /// without hitting the fallback branches. Key strings must match the ones read in the
        /// deserializing constructor exactly.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            try
            {
                info.AddValue("Name", name);
                info.AddValue("TextSepString", funcBtnString);
                info.AddValue("ReadMode", readMode);
                info.AddValue("ButtonMode", buttonMode);
                info.AddValue("TextSepMode", textSepMode);
                // Writes the field rather than the property, so an empty list is saved as empty
                // and is not refilled from the input languages first.
                info.AddValue("ReadLangs", abbyyReadingLangs);
                info.AddValue("PlaySound", playSound);
                info.AddValue("ShowSplash", showSplash);
                info.AddValue("RemoveTrailingHyphen", removeTrailingHyphen);
                info.AddValue("IsAddOnProfile", isAddOnProfile);
                info.AddValue("HideSettingsInPrisaRexUI", hideSettingsInPrisaRexUI);
                info.AddValue("AddonAssemblyPath", addonAssemblyPath);
                // These three go through the properties, whose getters just return the backing
                // fields, so the saved values are the same either way.
                info.AddValue("DisableButtonHandlingInPrisaRex", DisableButtonHandlingInPrisaRex);
                info.AddValue("ClickClickMode", ClickClickMode);
                info.AddValue("TTSEnabled", TTSEnabled);


            }
            catch (Exception e)
            {
                throw new QuanoRexException("Failed to save properties file", e);
            }
        }
        #endregion

        /// <summary>
        /// Case-insensitive name match that lowercases both sides and compares them; "Default" and
        /// "default" return true. Both Name and the argument must be non-null, or ToLower throws.
        /// This overloads Equals for strings and does not override object.Equals.
        /// </summary>
        public bool Equals(string name)
        {
            if (Name.ToLower().CompareTo(name.ToLower()) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public QuanoRexProfileSettings()
        {
            // Defaults for a new profile; the same defaults are used by the deserializer for keys
            // that older data lacks.
            readMode = new ReadMode(ReadMode.QuanoRexReadingMode.TEXTANDDIGITS);
            buttonMode = new FunctionButtonMode(FunctionButtonMode.FunctionButtonBehavior.TAB);
            textSepMode = new TextStrokeSeparatorMode(TextStrokeSeparatorMode.TextStrokeSeparator.SPACE);
            abbyyReadingLangs = new List<int>();
            // Copies the current input languages, which may still be empty here; the
            // AbbyyReadingLangs getter fills the list later in that case.
            abbyyReadingLangs.AddRange(UserData.InputLang);
            Name = "";
            playSound = true;
            showSplash = false;
            isAddOnProfile = false;
            hideSettingsInPrisaRexUI = false;
            addonAssemblyPath = "";
            removeTrailingHyphen = true;
            disableButtonHandlingInPrisaRex = false;
            clickClickMode = new DoubleClickMode();
            clickClickMode.Mode = DoubleClickMode.DoubleClickBehavior.NOTHING;
            ttsEnabled = false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// name of the user profile.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }


        /// <summary>
        /// Set user selectable string for function button #3
        /// </summary>
        public string FunctionButtonString
        {
            get
            {
                return funcBtnString;
            }
            set
            {
                funcBtnString = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the OCR reading languages.
        /// When the list is empty it is filled with the current input languages.
        /// </summary>
        public List<int> AbbyyReadingLangs
        {
            get
            {
                // Lazily fills an empty list. If UserData.InputLang is also empty, SetInputLang is
                // called first so there is something to copy. This replaces the list object and
                // raises no LangPropertyChanged, so a caller holding the earlier empty list will
                // not see the new entries.
                if (abbyyReadingLangs.Count == 0)
                {
                    abbyyReadingLangs = new List<int>();
                    if (UserData.InputLang.Count == 0)
                    {
                        UserData.SetInputLang();
                    }
                    abbyyReadingLangs.AddRange(UserData.InputLang);
                }
                return abbyyReadingLangs;
            }
            set
            {            
                // Stores the caller's list by reference, so later changes made through that
                // reference also change this profile. The value must not be null, since the getter
                // reads Count on it.
                abbyyReadingLangs = value;
                if (LangPropertyChanged != null) LangPropertyChanged(this, new PropertyChangedEventArgs("AbbyyReadingLangs"));
            }
        }
        
        /// <summary>
        /// Gets or set the mode of OCR reading in the profile
        /// </summary>
        public ReadMode PenReadMode
        {
            get
            {
                return readMode;
            }
            set
            {
                readMode = value;
                // Like the other evented setters, this raises its event on every assignment, even
                // when the new value equals the old one.
                if (PenReadModePropertyChanged != null) PenReadModePropertyChanged(this, new PropertyChangedEventArgs("PenReadMode"));
            }
        }

        /// <summary>
        /// Gets or sets the function button mode/behavior.
        /// </summary>
        public FunctionButtonMode ButtonMode
        {
            get
            {
                return buttonMode;
            }
            set
            {
                buttonMode = value;
                if (ButtonModePropertyChanged != null) ButtonModePropertyChanged(this, new PropertyChangedEventArgs("ButtonMode"));
            }
        }

        /// <summary>
        /// Gets or sets the Text stroke Behavior.
        /// </summary>
        public TextStrokeSeparatorMode TextSepMode
        {
            get
            {
                return textSepMode;
            }
            set
            {
                textSepMode = value;
                if (TextSepModePropertyChanged != null) TextSepModePropertyChanged(this, new PropertyChangedEventArgs("TextSepMode"));
            }
        }

        /// <summary>
        /// Gets or sets whether sound will play when making strokes and pressing function buttons.
        /// </summary>
        public bool PlaySound
        {
            get
            {
                return playSound;
            }
            set
            {
                playSound = value;
                if (SoundPropertyChanged != null) SoundPropertyChanged(this, new PropertyChangedEventArgs("PlaySound"));
            }
        }

        /// <summary>
        /// Gets or sets whether the splash screen will be enabled next time QuanoRex is opened.
        /// </summary>
        public bool ShowSplash
        {
            get
            {
                return showSplash;
            }
            set
            {
                showSplash = value;
                if (SplashPropertyChanged != null) SplashPropertyChanged(this, new PropertyChangedEventArgs("ShowSplash"));
            }
        }

        /// <summary>
        /// Remove single trailing hyphen.
        /// </summary>
        public bool RemoveTrailingHyphen
        {
            get
            {
                return removeTrailingHyphen;
            }
            set
            {
                removeTrailingHyphen = value;
                if (HyphenPropertyChanged != null) HyphenPropertyChanged(this, new PropertyChangedEventArgs("RemoveTrailingHyphen"));
            }
        }
        /// <summary>
        /// Disable buttons in addon profiles mode
        /// </summary>
        public bool DisableButtonHandlingInPrisaRex
        {
            get
            {
                return disableButtonHandlingInPrisaRex;
            }
            set
            {
                disableButtonHandlingInPrisaRex = value;
                // Same pattern as the other setters, written with the null-conditional operator.
                DisableButtonHandlingPropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisableButtonHandlingInPrisaRex"));
            }
        }

        /// <summary>
        /// This is used to differentiate add-on profiles from ordinary profiles.
        /// </summary>
        public bool IsAddOnProfile
        {
            // This and the next two add-on properties raise no change event, so listeners are not
            // told when they change.
            get { return isAddOnProfile; }
            set { isAddOnProfile = value; }
        }

        /// <summary>
        /// Add-ons would have the ability to hide some of the Default UI features such as the Ocr-button, 
        /// text-separator-button and Ocr-mode button
        /// </summary>
        public bool HideSettingsInPrisaRexUI
        {
            get { return hideSettingsInPrisaRexUI; }
            set { hideSettingsInPrisaRexUI = value; }
        }


        /// <summary>
        /// If this profile is created by an add-on, the assembly path of the add-on
        /// shall be stored here.
        /// </summary>
        public string AddonAssemblyPath
        {
            get { return addonAssemblyPath; }
            set { addonAssemblyPath = value; }
        }

        /// <summary>
        /// Gets or sets the behavior on double click.
        /// </summary>
        public DoubleClickMode ClickClickMode
        {
            get
            {
                return clickClickMode;
            }
            set
            {
                clickClickMode = value;

                // The event argument carries "DoubleClickMode", not the property name
                // ClickClickMode, so listeners that check PropertyName must compare against that
                // string.
                if (DoubleClickModePropertyChanged != null)
                    DoubleClickModePropertyChanged(this, new PropertyChangedEventArgs("DoubleClickMode"));
            }
        }

        /// <summary>
        /// Gets or sets whether text-to-speech is enabled.
        /// </summary>
        public bool TTSEnabled
        {
            get
            {
                return ttsEnabled;
            }
            set
            {
                ttsEnabled = value;

                if (TTSEnabledPropertyChanged != null)
                    TTSEnabledPropertyChanged(this, new PropertyChangedEventArgs("TTSEnabled"));
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The only place the shared PropertyChanged event is raised; callers pass the property
        /// name themselves.
        /// </summary>
        public void FirePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Makes a profile display as its name wherever it is turned into a string.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
        #endregion
    }

    /// <summary>
    /// Wraps one reading-mode enum. It carries both [Serializable] and [DataContract], so binary
    /// serialization stores the private field while DataContractSerializer uses the Mode property.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ReadMode
    {
        #region DataContracts
        /// <summary>
        /// The enum values are stored as their numbers in binary serialization, so renumbering a
        /// member changes how existing saved profiles are read back.
        /// </summary>
        [DataContract]
        public enum QuanoRexReadingMode
        {
            [EnumMember]
            TEXTANDDIGITS = 1,
            [EnumMember]
            DIGITS = 2,
            [EnumMember]
            OCRA = 3,
            [EnumMember]
            E13B = 4,
            [EnumMember]
            CMC7 = 5,
            [EnumMember]
            BARCODE = 6,
            [EnumMember]
            OCRBILL = 7
        }
        #endregion
        #region Private members
        private QuanoRexReadingMode penReadMode;
        #endregion

        #region Constructor
        /// <summary>
        /// Only constructor, so every instance starts with a mode set by the caller.
        /// </summary>
        public ReadMode(QuanoRexReadingMode mode)
        {
            penReadMode = mode;
        }
        #endregion

        #region Properties
        [DataMember]
        public QuanoRexReadingMode Mode
        {
            get
            {
                return penReadMode;
            }
            set
            {
                penReadMode = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Wraps one function-button behaviour enum and is serialized the same way as ReadMode.
    /// </summary>
    [Serializable]
    [DataContract]
    public class FunctionButtonMode
    {
        #region DataContracts
        /// <summary>
        /// Members start at 1, and the numeric values are what gets stored, so they must not be
        /// renumbered.
        /// </summary>
        [DataContract]
        public enum FunctionButtonBehavior
        {
            [EnumMember]
            TAB = 1,
            [EnumMember]
            ENTER = 2,
            [EnumMember]
            NOTHING = 3,
            [EnumMember]
            ESC = 4,
            [EnumMember]
            STRING = 5,
            [EnumMember]
            BACKSPACE = 6
        }
        #endregion
        private FunctionButtonBehavior buttonMode;

        #region Constructor
        public FunctionButtonMode(FunctionButtonBehavior mode)
        {
            buttonMode = mode;
        }
        #endregion

        #region Properties
        [DataMember]
        public FunctionButtonBehavior Mode
        {
            get
            {
                return buttonMode;
            }
            set
            {
                buttonMode = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Unlike the other wrappers, this one has only a parameterless constructor, so callers must
    /// assign Mode after construction, as both places in QuanoRexProfileSettings do.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DoubleClickMode
    {
        #region DataContracts
        /// <summary>
        /// NOTHING is 1, not 0, so a DoubleClickMode whose Mode is never assigned holds an
        /// undefined value.
        /// </summary>
        [DataContract]
        public enum DoubleClickBehavior
        {
            [EnumMember]
            NOTHING = 1,
            [EnumMember]
            TEXTBARCODE = 2
        }

        #endregion
        private DoubleClickBehavior buttonMode;
        [DataMember]
        public DoubleClickBehavior Mode
        {
            get
            {
                return buttonMode;
            }
            set
            {
                buttonMode = value;
            }
        }

        #region Constructor
        public DoubleClickMode()
        {
        }


        #endregion

    }

    /// <summary>
    /// Wraps the separator enum that is applied between text strokes, serialized like the other
    /// mode wrappers.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TextStrokeSeparatorMode
    {
        #region DataContracts
        /// <summary>
        /// The default profile uses SPACE; as with the other enums, the stored numbers must not
        /// change.
        /// </summary>
        [DataContract]
        public enum TextStrokeSeparator
        {
            [EnumMember]
            TAB = 1,
            [EnumMember]
            ENTER = 2,
            [EnumMember]
            SPACE = 3,
            [EnumMember]
            NOTHING = 4
        }
        #endregion

        #region Private members
        private TextStrokeSeparator textSepMode;
        #endregion

        #region Constructor
        public TextStrokeSeparatorMode(TextStrokeSeparator mode)
        {
            textSepMode = mode;
        }
        #endregion

        #region Properties
        [DataMember]
        public TextStrokeSeparator Mode
        {
            get
            {
                return textSepMode;
            }
            set
            {
                textSepMode = value;
            }
        }
        #endregion
    }
}
