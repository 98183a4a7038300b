/*
 * Keeps the list of named settings profiles in a lazily created singleton. The list is loaded once
 * from a binary-serialized file in the versioned user data folder, and SaveProfiles writes the
 * whole list back. CreateNewProfile and DeleteProfile change only the in-memory list and raise the
 * list-changed event, so callers must call SaveProfiles to persist those changes. SetActiveProfile
 * moves the property-change subscriptions from the old active profile to the new one and raises
 * the active-updated and profile-changed events. File reads and writes share one lock; the list
 * itself is not locked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace QuanoRex.Util
{
    public class ProfileManager
    {
        /// <summary>
        /// Assigned inside Instance before Initialize runs, because Initialize reads and writes
        /// singleton.profiles directly.
        /// </summary>
        static private ProfileManager singleton;

        /// <summary>
        /// The events are static, so handlers attached before the first Instance call still receive
        /// the list-changed event that Initialize raises.
        /// </summary>
        public static event ActiveProfileUpdatedDelegate activeProfileUpdatedEvent;
        public static event ProfileListChangeDelegate profileListChangeEvent;
        public static event ProfileChanged profileChanged;

        private static object fileLock = new object();
        private static object initLock = new object();
        /// <summary>
        /// Set to true only after Initialize returns. It is volatile so a thread that reads true on
        /// the fast path also sees the singleton written before it.
        /// </summary>
        private static volatile bool initialized;

        private QuanoRexProfileSettings activeProfile;

        public QuanoRexProfileSettings ActiveProfile
        {
            get { return activeProfile; }
        }


        private ProfileManager()
        {
        }


        /// <summary>
        /// The first caller creates and loads the singleton under initLock, and later callers skip
        /// the lock once initialized is true. The lock is reentrant, so an event handler that calls
        /// Instance during Initialize on the same thread gets the non-null singleton even though
        /// initialized is still false.
        /// </summary>
        public static ProfileManager Instance()
        {
            // Double checking locking for threadsafety
            if (!initialized)
            {
                lock (initLock)
                {
                    // A second thread that was waiting on the lock finds the singleton already set
                    // and returns it without loading again.
                    if (singleton == null)
                    {
                        singleton = new ProfileManager();
                        Initialize();
                        // If Initialize throws, singleton is set but initialized stays false, so
                        // later calls take the lock, find a non-null singleton and return it
                        // without retrying the load.
                        initialized = true;
                    }
                }
            }
            return singleton;
        }

          
        /// <summary>
        /// There are three outcomes. If the file exists and loads, the list is replaced. If the
        /// file exists but fails to load, a dialog is shown and the list stays empty. If the file
        /// is missing, a "default" profile is created and saved.
        /// </summary>
        private static void Initialize()
        {
            var loadFailed = false;
            var name = QuanoRex.Util.UserData.GetUserDataPathIncVersion() + "PrisaRexProfiles";

            if (File.Exists(name))
            {
                Stream stream = null;
                try
                {
                    lock (fileLock)
                    {
                        // FileShare.None makes any other open of the file fail while it is being
                        // read.
                        stream = new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.None);

                        var bin = new BinaryFormatter();
                        // Replaces the empty list assigned at declaration with the deserialized
                        // one; the cast throws if the file holds any other type, which leads to
                        // the catch below.
                        singleton.profiles = (List<QuanoRexProfileSettings>)bin.Deserialize(stream);
                    }
                }
                catch (Exception ex)
                {
                    // loadFailed blocks the default-profile creation below, so an unreadable file
                    // is not overwritten by a save containing only "default".
                    loadFailed = true;
                    if (stream != null)
                        stream.Close();
                    BelleNex.App.TheWindow.ShowCannotLoadFileDialog(ex);
                }
                finally
                {
                    if (stream != null)
                        stream.Close();
                }

            }
            else
            {
                // Writes the file at once, so the next start finds a file containing "default".
                singleton.CreateNewProfile("default");
                singleton.SaveProfiles();
            }

            // Covers a file that loaded but held an empty list. When the file was missing, the
            // list already holds "default", so Count is 1 and this block is skipped.
            if (!loadFailed && singleton.profiles.Count ==0)
            {
                singleton.CreateNewProfile("default");
                singleton.SaveProfiles();
            }

            // Raised even after a failed load, in which case it passes the empty list.
            if (profileListChangeEvent != null)
                profileListChangeEvent(singleton.profiles);
        }

        public List<QuanoRexProfileSettings> GetProfiles() 
        {
            return profiles;
        }

        /// <summary>
        /// FileMode.Create truncates the file, so the whole list replaces the previous contents.
        /// The method writes singleton.profiles, which is the same list as this instance's once
        /// Instance has run.
        /// </summary>
        public void SaveProfiles()
        {
            if (singleton != null)
            {
                lock (fileLock)
                {
                    var name = QuanoRex.Util.UserData.GetUserDataPathIncVersion() + "PrisaRexProfiles";
                    var stream = new FileStream(name, FileMode.Create, FileAccess.Write, FileShare.None);

                    var bin = new BinaryFormatter();
                    bin.Serialize(stream, singleton.profiles);

                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Linear search that ignores case and returns the first match, or null when nothing
        /// matches. A null name throws at ToLower.
        /// </summary>
        public QuanoRexProfileSettings LoadProfile(string name)
        {
            foreach (QuanoRexProfileSettings profile in profiles)
            {
                if (profile.Name.ToLower().CompareTo(name.ToLower()) == 0)
                {
                    return profile;
                }
            }
            return null;
        }

        /// <summary>
        /// The duplicate check is case-sensitive, unlike LoadProfile. "Default" can therefore be
        /// added next to "default", after which LoadProfile("default") returns whichever of the two
        /// comes first in the list.
        /// </summary>
        public QuanoRexProfileSettings CreateNewProfile(string name)
        {
            foreach (QuanoRexProfileSettings profile in profiles)
            {
                if (profile.Name.Equals(name))
                {
                    // An exact duplicate adds nothing, raises no event and returns null instead of
                    // throwing.
                    return null;
                }
            }

            QuanoRexProfileSettings newProfile = new QuanoRexProfileSettings();
            newProfile.Name = name;

            profiles.Add(newProfile);
            if (profileListChangeEvent != null)
                profileListChangeEvent(profiles);

            return newProfile;
        }

        /// <summary>
        /// Matching is case-sensitive. The loop keeps overwriting profileToDelete, so when several
        /// profiles share the name, the last one is removed.
        /// </summary>
        public Boolean DeleteProfile(string name)
        {
            QuanoRexProfileSettings profileToDelete = null;
            foreach (QuanoRexProfileSettings profile in profiles)
            {
                if (profile.Name.Equals(name))
                {
                    profileToDelete = profile;
                }
            }

            if (profileToDelete == null)
            {
                return false;
            }

            // activeProfile is left unchanged even when it is the profile just removed.
            profiles.Remove(profileToDelete);
            if (profileListChangeEvent != null)
                profileListChangeEvent(profiles);
          
            return true;
        }

        /// <summary>
        /// Matching ignores case, and the first matching profile becomes active.
        /// </summary>
        internal Boolean SetActiveProfile(string name)
        {
            System.Diagnostics.Trace.WriteLine(String.Format("SetActiveProfile: {0}", name));
            if (profiles != null)
            {
                foreach (QuanoRexProfileSettings profile in profiles)
                {
                    if (profile.Name.ToLower().CompareTo(name.ToLower()) == 0)
                    {
                        // Remove events
                        if (activeProfile != null)
                        {
                            // Removing with a new delegate instance works because delegate removal
                            // compares target and method. This stops the previous profile from
                            // raising updates once it is no longer active; reselecting the same
                            // profile removes and re-adds its handlers without duplicating them.
                            activeProfile.LangPropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(activeProfile_LangPropertyChanged);
                            activeProfile.PenReadModePropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(activeProfile_PenReadModePropertyChanged);
                            activeProfile.TextSepModePropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(activeProfile_TextSepModePropertyChanged);
                            
                            activeProfile.SoundPropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(activeProfile_SoundPropertyChanged);
                            activeProfile.SplashPropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(activeProfile_SplashPropertyChanged);
                            activeProfile.DoubleClickModePropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(activeProfile_DoubleClickModePropertyChanged);
                            activeProfile.ButtonModePropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(activeProfile_ButtonModePropertyChanged);
                        }

                        // Change active profile
                        activeProfile = profile;
                        // Update Active Profile Event
                        if (activeProfileUpdatedEvent != null)
                            activeProfileUpdatedEvent(activeProfile);

                        // These handlers are attached after activeProfileUpdatedEvent has already
                        // fired for the new profile, so subscribers see the new profile before its
                        // own property changes are tracked.
                        activeProfile.LangPropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(activeProfile_LangPropertyChanged);
                        activeProfile.PenReadModePropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(activeProfile_PenReadModePropertyChanged);
                        activeProfile.TextSepModePropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(activeProfile_TextSepModePropertyChanged);

                        activeProfile.SoundPropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(activeProfile_SoundPropertyChanged);
                        activeProfile.SplashPropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(activeProfile_SplashPropertyChanged);
                        activeProfile.DoubleClickModePropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(activeProfile_DoubleClickModePropertyChanged);
                        activeProfile.ButtonModePropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(activeProfile_ButtonModePropertyChanged);
                        // Raised last, after the new subscriptions are in place.
                        if (profileChanged != null)
                            profileChanged();
                        return true;
                    }
                }
            }

            // Also reached when profiles is null.
            System.Diagnostics.Trace.WriteLine(String.Format("SetActiveProfile: {0} not found", name));
            return false;
        }

        /// <summary>
        /// The check Count &gt;= index+1 means index &lt; Count; with Count 3, indexes 0 to 2 are
        /// used and 3 is ignored. A negative index passes the check and throws in profiles[index].
        /// </summary>
        internal void SetActiveProfileIndex(int index)
        {
            if (profiles != null && profiles.Count >= index+1)
            {
                // Goes through Instance() rather than this, which refer to the same object once
                // the singleton exists.
                ProfileManager.Instance().SetActiveProfile(profiles[index].Name);
            }
        }

        /// <summary>
        /// All seven handlers share one body: they cast the sender to a profile, compare the
        /// current active profile with the sender's name, and re-raise activeProfileUpdatedEvent
        /// with ActiveProfile only when that comparison succeeds and the event has subscribers.
        /// </summary>
        void activeProfile_TextSepModePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (activeProfileUpdatedEvent != null)
            {
                // The cast throws if any sender other than a QuanoRexProfileSettings raises these
                // events.
                QuanoRexProfileSettings profile = (QuanoRexProfileSettings)sender;
                if (ProfileManager.Instance().ActiveProfile.Equals(profile.Name))
                    activeProfileUpdatedEvent(this.ActiveProfile);
            }
        }

        void activeProfile_ButtonModePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (activeProfileUpdatedEvent != null)
            {
                QuanoRexProfileSettings profile = (QuanoRexProfileSettings)sender;
                if (ProfileManager.Instance().ActiveProfile.Equals(profile.Name))
                    activeProfileUpdatedEvent(this.ActiveProfile);
            }
        }

        void activeProfile_PenReadModePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (activeProfileUpdatedEvent != null)
            {
                QuanoRexProfileSettings profile = (QuanoRexProfileSettings)sender;
                if (ProfileManager.Instance().ActiveProfile.Equals(profile.Name))
                    activeProfileUpdatedEvent(this.ActiveProfile);
            }
        }

        void activeProfile_DoubleClickModePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (activeProfileUpdatedEvent != null)
            {
                QuanoRexProfileSettings profile = (QuanoRexProfileSettings)sender;
                if (ProfileManager.Instance().ActiveProfile.Equals(profile.Name))
                    activeProfileUpdatedEvent(this.ActiveProfile);
            }
        }


        void activeProfile_LangPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (activeProfileUpdatedEvent != null)
            {
                QuanoRexProfileSettings profile = (QuanoRexProfileSettings)sender;
                if (ProfileManager.Instance().ActiveProfile.Equals(profile.Name))
                    activeProfileUpdatedEvent(this.ActiveProfile);
            }
        }

        void activeProfile_SplashPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (activeProfileUpdatedEvent != null)
            {
                QuanoRexProfileSettings profile = (QuanoRexProfileSettings)sender;
                if (ProfileManager.Instance().ActiveProfile.Equals(profile.Name))
                    activeProfileUpdatedEvent(this.ActiveProfile);
            }
        }

        void activeProfile_SoundPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (activeProfileUpdatedEvent != null)
            {
                QuanoRexProfileSettings profile = (QuanoRexProfileSettings)sender;
                if (ProfileManager.Instance().ActiveProfile.Equals(profile.Name))
                    activeProfileUpdatedEvent(this.ActiveProfile);
            }
        }

        /// <summary>
        /// Initialized at declaration so that, when no file exists, Initialize's CreateNewProfile
        /// has a list to add to; a successful load replaces this list as a whole.
        /// </summary>
        private List<QuanoRexProfileSettings> profiles = new List<QuanoRexProfileSettings>();
       
    }
}
