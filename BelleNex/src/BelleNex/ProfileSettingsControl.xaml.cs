using System.Windows.Controls;
using System.Windows;
using QuanoRex.Util;

namespace BelleNex
{
	/// <summary>
	/// Interaction logic for ProfileSettingsControl.xaml
	/// </summary>
	public partial class ProfileSettingsControl : UserControl, ITextManagerInterface
	{
		public TabItem	TheTabCtrl
		{
			get{ return theTabCtrl;}
			set { theTabCtrl = value; }
		}
		
		public System.Windows.Media.Brush TheDefaultBrush
		{
			get { return theDefaultBrush; }
			set { theDefaultBrush = value; }
		}

		public QuanoRex.Util.QuanoRexProfileSettings Profile
		{
			get
			{
				return profile;
			}
			set
			{
				profile.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(profile_PropertyChanged);
				profile = value;
				profile.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(profile_PropertyChanged);
				this.scanSettingsCtrl.Profile = profile;
				this.ocrSettingsCtrl.Profile = profile;
				// Only a profile named "default" in any letter case hides and disables the delete
				// button, because another profile's delete path falls back to it. The button is
				// never shown again if the same control later gets another profile.
				if (Profile.Name.ToLower().CompareTo("default") == 0)
				{
					DeleteProfileBtn.IsEnabled = false;
					DeleteProfileBtn.Visibility = Visibility.Hidden;
				}
				UpdateUITexts();
			}
		}
		
		/* PRIVATE DATA */
		private QuanoRex.Util.QuanoRexProfileSettings profile = new QuanoRex.Util.QuanoRexProfileSettings();
		private TabItem				theTabCtrl;
		private System.Windows.Media.Brush	theDefaultBrush;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public ProfileSettingsControl()
		{
			InitializeComponent();
			
			MainWindow.applicationLanguageChangeEvent += new GenDelegate(MainWindow_applicationLanguageChangeEvent);
			// This handler is attached to the profile object created by the field initializer; the
			// Profile setter moves it to each profile assigned later.
			profile.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(profile_PropertyChanged);

		}

		public void profile_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			//Make sure we save when the Active profile is changed
			ProfileManager.Instance().SaveProfiles();
		}
		
		private void MainWindow_applicationLanguageChangeEvent()
		{
			UpdateUITexts();
		}

		/// <summary>
		/// Function that updates the GUI according to the current
		/// language, i.e. labels.
		/// </summary>		
		public void UpdateUITexts()
		{
			TextManager tm = TextManager.GetInstance();
			if (Profile.IsAddOnProfile)
			{
				ProfileTypeTB.Text = tm.GetText("PROFILE_ADDON_PROFILE");
			}
			else
			{
				ProfileTypeTB.Text = tm.GetText("PROFILE_USER_PROFILE");
			}
			this.EnableProfileCheckBox.Content = tm.GetText("PROFILE_SELECT_PROFILE");
			this.AddOnSettingsInfoTB.Text = tm.GetText("PROFILE_ADDON_SETTINGS_INFO");
			DeleteProfileBtn.Content = tm.GetText("PROFILE_DELETE_BUTTON");
		}

		/// <summary>
		/// Call this method anytime a GUI refresh is needed.
		/// All GUI relevant events should be followed by a call
		/// to this method. This is for that the GUI should have
		/// the same state as the internal active profile.
		/// </summary>
		public void UpdateGUI()
		{
			if(this.Profile != null
				&& QuanoRex.Util.ProfileManager.Instance().ActiveProfile != null)
			{
				// The refresh is queued on the dispatcher, so callers on other threads can use it.
				// The checks and brush changes run later, against whatever Profile holds at that
				// time.
				this.Dispatcher.BeginInvoke(new GenDelegate(delegate
				{
					if (QuanoRex.Util.ProfileManager.Instance().ActiveProfile.Equals(Profile.Name) == true)
					{
						this.EnableProfileCheckBox.IsChecked = true;
						this.EnableProfileCheckBox.IsEnabled = false; // Not possible with "mouse" to deslect active profile
						this.TheTabCtrl.Background = (System.Windows.Media.LinearGradientBrush)TryFindResource("OrangeGrad");

					}
					else
					{
						this.EnableProfileCheckBox.IsChecked = false;
						this.EnableProfileCheckBox.IsEnabled = true;

						this.TheTabCtrl.Background = TheDefaultBrush; //restore
					}
					//Disable the settings panel for add-on profiles that hide their settings
					if(Profile.HideSettingsInPrisaRexUI && Profile.IsAddOnProfile)
					{
						SettingsPanel.IsEnabled = false;
						this.AddOnSettingsInfoTB.Visibility = Visibility.Visible;
					}

					//Send an update to the profile control as well
					scanSettingsCtrl.UpdateGUI();
					ocrSettingsCtrl.UpdateGUI();
				}), System.Windows.Threading.DispatcherPriority.Normal, null);
			}
		}

		//singleton event declaration of profile delete
		internal static event NotifyProfileDeletedDelegate profileDeletedEvent;

		private void DeleteProfileBtn_Click(object sender, RoutedEventArgs e)
		{
			MessageBoxResult res = System.Windows.MessageBox.Show(TextManager.GetInstance().GetText("PROFILE_DELETE_QUESTION"), "C-Pen Core", MessageBoxButton.YesNo, MessageBoxImage.Question);
			if (res == MessageBoxResult.Yes)
			{
				// The default profile is made active before the delete runs. This keeps the active
				// profile from ever pointing at a profile that has already been removed.
				if (QuanoRex.Util.ProfileManager.Instance().ActiveProfile.Equals(Profile.Name) == true)
				{
					// The default profile is required.
					// Since this profile is to be deleted, the deafult will be selected instead
					App.TheWindow.SetDefaultAsActiveProfile();
				}

				// Remove the profile from the DB
				ProfileManager.Instance().DeleteProfile(Profile.Name);
		
				// Notify
				if (profileDeletedEvent != null)
				{
					profileDeletedEvent();
				}

			}
		}
		
		private void EnableProfileCheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (EnableProfileCheckBox.IsChecked == true)
			{
				// User has decided to enable this profile
				//However, only if it is not already the selected profile
				if (QuanoRex.Util.ProfileManager.Instance().ActiveProfile.Name != Profile.Name)
				{
					QuanoRex.Util.ProfileManager.Instance().SetActiveProfile(Profile.Name);		

					// The profile is made active first, and only then is the add-on question
					// asked. If the user declines, the default profile is restored and the
					// checkbox stays enabled.
					bool shouldClickBeRegistered = App.TheWindow.checkIfAskToStartAddOn();
					if(!shouldClickBeRegistered)
					{
						App.TheWindow.SetDefaultAsActiveProfile();
						return;
					}
				}
				// A checked active profile can only be left by activating another one. The
				// unchecked branch below runs only for programmatic state changes.
				EnableProfileCheckBox.IsEnabled = false; // Not possible with "mouse" to deslect active profile
			}
			else
			{
				//When not checked, the only way is to set default
				App.TheWindow.InitActiveProfile();
			}
		}
		
		private void ProfSetCtrl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			scanSettingsCtrl.UpdateGUI();
		}

		private void ProfSetCtrl_Loaded(object sender, RoutedEventArgs e)
		{
			// The profile selection controls are hidden rather than collapsed, so the settings
			// below keep the same position in either mode.
			if (MainWindow.IsAdvancedMode == false)
			{
				SelectProfileStack.Visibility = Visibility.Hidden;
			}
			else
			{
				SelectProfileStack.Visibility = Visibility.Visible;
			}
		}
		
	}
}
