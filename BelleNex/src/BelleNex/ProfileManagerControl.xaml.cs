/*
 * Shows one tab per profile, each holding a ProfileSettingsControl, and in advanced mode lets the
 * user create new profiles. On load, InitTabs builds tabs from the ProfileManager list in advanced
 * mode, and InitSimpleModeSettingsView builds a single tab for the default profile otherwise.
 * Static events keep the view in sync: a language change retranslates texts, an active-profile
 * change refreshes the controls and selects the matching tab, a deletion rebuilds the tabs, and a
 * connecting plugin client gets its own profile made active. Work that touches the tab control
 * goes through the Dispatcher, sometimes synchronously with Invoke and sometimes queued with
 * BeginInvoke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using QuanoRex.Util;
using QuanoRex.PluginService;

namespace BelleNex
{
    /// <summary>
    /// Interaction logic for ProfileManagerControl.xaml
    /// </summary>
    public partial class ProfileManagerControl : UserControl, ITextManagerInterface
    {
        /// <summary>
        /// Backing store for MaxHeightForTabCtrlItems, which reads as positive infinity until a
        /// value is set.
        /// </summary>
        public static readonly DependencyProperty MaxHeightForTabCtrlItemsProperty =
         DependencyProperty.Register("MaxHeightForTabCtrlItems", typeof(double),
         typeof(ProfileManagerControl), new FrameworkPropertyMetadata(double.PositiveInfinity));

        public ProfileManagerControl()
        {
            this.InitializeComponent();

            //Subscribe on language events
            MainWindow.applicationLanguageChangeEvent += new GenDelegate(MainWindow_applicationLanguageChangeEvent);
            // Called once here so the labels are translated before any language change arrives.
            UpdateUITexts();

            // These are static events, so every instance of this control receives them.
            ProfileManager.activeProfileUpdatedEvent += new ActiveProfileUpdatedDelegate(ProfileManager_activeProfileChangeEvent);
            ProfileSettingsControl.profileDeletedEvent += new NotifyProfileDeletedDelegate(ProfileSettingsControl_profileDeletedEvent);
            QuanoRexPluginService.clientConnected += new ConnectedDelegate(QuanoRexPluginService_clientConnected);
        }

        private bool QuanoRexPluginService_clientConnected(string clientName)
        {
            // Runs on the UI thread because it rebuilds and selects tabs; its result tells the
            // plugin service whether the client's profile was activated.
            RetBoolGenDelegate dlgUpdatePr = () =>
                {
                    // Without a loaded or newly created profile the client is not made active, and
                    // false goes back to the service.
                    if (!InitAddOnClientProfile(clientName))
                    {
                        dbg_msg.trace("Unable to set/create Add-On client profile");
                        return false;
                    }
                    ProfileManager.Instance().SetActiveProfile(clientName);
                    InitTabs();
                    ShowActiveProfileTab();
                    return true;
                };

            // Invoke blocks until the lambda has run, so its boolean result can be cast back from
            // object and returned.
            return (bool)Dispatcher.Invoke(dlgUpdatePr, System.Windows.Threading.DispatcherPriority.Normal, null);
        }
        
        /// <summary>
        /// Creates a profile with the clientName or uses an existing one if possible
        /// </summary>
        /// <param name="clientName"></param>
        /// <returns></returns>
        private bool InitAddOnClientProfile(string clientName)
        {
            dbg_msg.trace("InitAddOnClientProfile");
            // A profile already stored under the client's name is reused; only a null load leads
            // to creation.
            QuanoRexProfileSettings addOnProfile = ProfileManager.Instance().LoadProfile(clientName);

            if (addOnProfile == null)
            {

                addOnProfile = ProfileManager.Instance().CreateNewProfile(clientName);
                if (addOnProfile == null)
                {
                    dbg_msg.trace("Unable to create Add-On profile");
                    return false;
                }
            }

            // The flag is set whether the profile was loaded or newly created.
            addOnProfile.IsAddOnProfile = true;

            return true;
        }

        void MainWindow_applicationLanguageChangeEvent()
        {
            UpdateUITexts();
        }

        void ProfileManager_activeProfileChangeEvent(QuanoRexProfileSettings activeProfile)
        {
            // Both calls queue work at Normal priority, and the dispatcher runs same-priority
            // items in order, so the tab is selected after the controls refresh.
            this.UpdateProfilesGUI();
            this.ShowActiveProfileTab();
        }

        void ProfileSettingsControl_profileDeletedEvent()
        {
            GenDelegate dlgInitTab = () =>
                {
                    this.InitTabs();
                };
            // Invoke blocks the raising thread until the tabs have been rebuilt on the UI thread.
            this.Dispatcher.Invoke(dlgInitTab, System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        public void UpdateProfilesGUI()
        {
            dbg_msg.trace("UpdateProfilesGUI");

            GenDelegate dlgUpdateProfiles = () =>
                {
                    // Every tab's content is expected to be a ProfileSettingsControl, as InitTabs
                    // and InitSimpleModeSettingsView create them; other content would fail the
                    // cast.
                    foreach (TabItem actTabItem in ProfilesTabCtl.Items)
                    {
                        ProfileSettingsControl profSetCtrl = (ProfileSettingsControl)actTabItem.Content;
                        profSetCtrl.UpdateGUI();
                    }
                };

            // BeginInvoke returns at once, so the controls may not yet be refreshed when this
            // method returns.
            Dispatcher.BeginInvoke(dlgUpdateProfiles, System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        public double MaxHeightForTabCtrlItems
        {
            get { return (double)GetValue(MaxHeightForTabCtrlItemsProperty); }
            set { SetValue(MaxHeightForTabCtrlItemsProperty, value); }
        }

        /// <summary>
        /// Does nothing without a manager instance; otherwise it discards all tabs and builds new
        /// ones, which loses the selection until ShowActiveProfileTab or ShowProfileTab sets it
        /// again.
        /// </summary>
        public void InitTabs()
        {
            if (ProfileManager.Instance() != null)
            {
                ProfilesTabCtl.Items.Clear();

                //Add tabs for logged in profiles
                int cnt = 1;
                // Headers are numbered from 1 in list order, e.g. a third profile named "work"
                // gets "3 - work".
                foreach (QuanoRexProfileSettings cps in ProfileManager.Instance().GetProfiles())
                {
                    TabItem cti = new TabItem();
                    cti.HorizontalContentAlignment = HorizontalAlignment.Left;
                    ProfilesTabCtl.Items.Add(cti);

                    string profName = cps.Name;
                    //If name is pattern "default" use local text "default". Developer of profile could have used language clouds to create default profiles...
                    if ("default".Equals(cps.Name)) profName = TextManager.GetInstance().GetText("PROFILE_DEFAULT");
                    cti.Header = string.Format("{0} - {1}", cnt, profName);

                    ProfileSettingsControl psc = new ProfileSettingsControl();
                    psc.Profile = cps;
                    cti.Content = psc;
                    psc.TheTabCtrl = cti;
                    // Each control gets its own tab and that tab's original background brush.
                    psc.TheDefaultBrush = cti.Background;
                    psc.UpdateGUI();

                    cnt++;
                }
            }
        }

        public void ShowActiveProfileTab()
        {
            GenDelegate dlgShow = () =>
            {
                foreach (TabItem tci in ProfilesTabCtl.Items)
                {
                    ProfileSettingsControl curPSC = (ProfileSettingsControl)tci.Content;

                    // The loop has no break, so if several tabs match, the last one stays
                    // selected.
                    if (ProfileManager.Instance().ActiveProfile.Equals(curPSC.Profile.Name))
                        ProfilesTabCtl.SelectedItem = tci;
                }
            };
            // Queued, so when it is called right after InitTabs or UpdateProfilesGUI the selection
            // runs after that work.
            Dispatcher.BeginInvoke(dlgShow, System.Windows.Threading.DispatcherPriority.Normal, null);
        }

        /// <summary>
        /// Shows the tab of the profile name
        /// </summary>
        /// <param name="name"></param>
        public void ShowProfileTab(string name)
        {
            foreach (TabItem tci in ProfilesTabCtl.Items)
            {
                ProfileSettingsControl curPSC = (ProfileSettingsControl)tci.Content;

                // Case-insensitive match, e.g. "Work" finds the tab for "work"; the search stops
                // at the first hit.
                if (curPSC.Profile.Name.ToLower() == name.ToLower())
                {
                    ProfilesTabCtl.SelectedItem = tci;
                    break;
                }
            }

        }

        private void CreateNewProfile_Click(object sender, RoutedEventArgs e)
        {
            NewProfileGrid.Visibility = Visibility.Visible;
            // Shows the inline name panel; CreateBtn_Click on success, or CancelBtn_Click, hides
            // it again.
            NewProfileNameTextBox.Focus();
        }

        private void CreateBtn_Click(object sender, RoutedEventArgs e)
        {
            if (ProfileManager.Instance() != null)
            {
                QuanoRexProfileSettings profile = null;
                //Create profile
                foreach (QuanoRexProfileSettings cps in ProfileManager.Instance().GetProfiles())
                {
                    // Names are compared case-insensitively, so "Default" is rejected when
                    // "default" exists, and the panel stays open with the failure popup.
                    if (cps.Name.ToLower() == NewProfileNameTextBox.Text.ToLower())
                    {
                        ShowFailedToCreateProfile();
                        return;
                    }
                }

                // A null result from the manager also counts as failure and keeps the panel open.
                profile = ProfileManager.Instance().CreateNewProfile(NewProfileNameTextBox.Text);

                if (profile == null)
                {
                    ShowFailedToCreateProfile();
                    return;
                }

                // The tabs are rebuilt and then selected by name so the new profile shows at once.
                InitTabs();
                ShowProfileTab(profile.Name);
            }

            // Reached after a successful creation, and also when there is no manager instance, in
            // which case nothing was created.
            NewProfileGrid.Visibility = Visibility.Hidden;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            //Hide new profile panel
            NewProfileGrid.Visibility = Visibility.Hidden;
        }

        private void ShowFailedToCreateProfile()
        {
            CreateFailPopup.IsOpen = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Advanced mode lists every profile; simple mode hides the create button and shows
            // only the default profile.
            if (MainWindow.IsAdvancedMode)
            {
                InitTabs();
            }
            else
            {
                NewProfileBtn.Visibility = Visibility.Hidden;
                InitSimpleModeSettingsView();
            }

            // In both modes the active profile's tab is selected once the tabs exist.
            ShowActiveProfileTab();
        }

        private void InitSimpleModeSettingsView()
        {
            if (ProfileManager.Instance() != null)
            {
                ProfilesTabCtl.Items.Clear();
                // The default profile is made active first, because the single tab below is filled
                // from ActiveProfile.
                ProfileManager.Instance().SetActiveProfile("default");

                //Add one tab containing default profile
                TabItem cti = new TabItem();
                cti.HorizontalContentAlignment = HorizontalAlignment.Left;
                ProfilesTabCtl.Items.Add(cti);

                ProfileSettingsControl psc = new ProfileSettingsControl();
                psc.Profile = ProfileManager.Instance().ActiveProfile;
                cti.Content = psc;
                psc.TheTabCtrl = cti;
                psc.TheDefaultBrush = cti.Background;

                psc.UpdateGUI();
            }
        }

        /// <summary>
        /// Update all text inside
        /// </summary>
        public void UpdateUITexts()
        {
            TextManager tm = TextManager.GetInstance();

            NewProfileBtn.Content = tm.GetText("PROFILE_CREATE_NEW_BTN");
            EnterNewProfileNameText.Text = tm.GetText("PROFILE_NEW_NAME");
            CreateBtn.Content = tm.GetText("PROFILE_CREATE_BTN");
            CancelBtn.Content = tm.GetText("PROFILE_CANCEL_BTN");
            FailText.Text = tm.GetText("PROFILE_FAIL_POPUP");

            //Change names for default
            try
            {
                // The counter follows InitTabs numbering, so the translated default header keeps
                // its position, e.g. "2 - " plus the translated default text.
                int cnt = 1;
                // Any exception while walking the tabs, such as content that is not a
                // ProfileSettingsControl, is swallowed by the empty catch below.
                foreach (TabItem tci in ProfilesTabCtl.Items)
                {
                    ProfileSettingsControl psc = (ProfileSettingsControl)tci.Content;
                    if ("default".Equals(psc.Profile.Name))
                    {
                        tci.Header = string.Format("{0} - {1}", cnt, TextManager.GetInstance().GetText("PROFILE_DEFAULT"));
                        break;
                    }
                    cnt++;
                }
            }
            catch { }
        }

        private void NewProfileNameTextBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Return in the name box acts like the Create button; that handler does not use its
            // null arguments.
            if (e.KeyCode == System.Windows.Forms.Keys.Return)
            {
                CreateBtn_Click(null, null);
            }
        }

    }
}
