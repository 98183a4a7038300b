namespace BelleNex
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using QuanoRex;
    using QuanoRex.Util;

    /// <summary>
    /// Settings page for the scan profile: character font, function button,
    /// text stroke separator and application options.
    /// </summary>
    public partial class ScanSettingsControl : UserControl, ITextManagerInterface
    {
        #region Fields (2) 

        /// <summary>
        /// The profile
        /// </summary>
        private QuanoRexProfileSettings profile = new QuanoRexProfileSettings();

        /// <summary>
        /// The mutex
        /// </summary>
        private static Mutex mut = new Mutex();

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Initializes a new instance of the ScanSettingsControl class.
        /// </summary>
        public ScanSettingsControl()
        {
            // InitializeComponent must run first so the named controls exist before the handler,
            // texts and visibility below touch them.
            InitializeComponent();
            // Subscribing to a static event keeps this control reachable for the life of
            // MainWindow; there is no matching unsubscribe, so every instance keeps receiving
            // language changes.
            MainWindow.applicationLanguageChangeEvent += new GenDelegate(this.MainWindow_applicationLanguageChangeEvent);
            this.UpdateUITexts();

            // Hidden rather than Collapsed keeps the layout space of the double-click panel and
            // the barcode option, so the page does not shift when barcode support is toggled.
            if (MainWindow.CurAppSettings.EnableBarcodeInGUI)
            {
                dbg_msg.trace("Enable barcode settings in GUI");
                this.FncBtnDblClk_Panel.Visibility = Visibility.Visible;
                this.CharFont_Barcode.Visibility   = Visibility.Visible;
            }
            else
            {
                this.FncBtnDblClk_Panel.Visibility = Visibility.Hidden;
                this.CharFont_Barcode.Visibility   = Visibility.Hidden;
            }
        }

        #endregion Constructors 

        #region Properties (1) 

        /// <summary>
        /// Gets or sets the profile.
        /// </summary>
        /// <value>
        /// The profile.
        /// </value>
        public QuanoRexProfileSettings Profile
        {
            get { return this.profile; }
            set { this.profile = value; }
        }
        #endregion Properties 

        #region Methods (13) 

        /// <summary>
        /// Handles the applicationLanguageChangeEvent event of the MainWindow control.
        /// </summary>
        private void MainWindow_applicationLanguageChangeEvent()
        {
            this.UpdateUITexts();
        }

        /// <summary>
        /// Updates the UI texts.
        /// </summary>
        public void UpdateUITexts()
        {
            TextManager tm = TextManager.GetInstance();

            this.CharAndFontLbl.Content = tm.GetText("SCANSET_CHARANDFONT");
            this.CharFont_TextAndDigits.Content = tm.GetText("SCANSET_TEXTANDDIGITS");
            this.CharFont_Digits.Content = tm.GetText("SCANSET_DIGITS");
            this.CharFont_OCRA.Content = tm.GetText("SCANSET_OCRA");
            this.CharFont_E13B.Content = tm.GetText("SCANSET_E13B");
            this.CharFont_CMC7.Content = tm.GetText("SCANSET_CMC7");
            this.CharFont_Barcode.Content = tm.GetText("SCANSET_BARCODE");

            this.FunctionButtnLbl.Content = tm.GetText("SCANSET_FNBTN");
            this.FuncBtn_Tab.Content = tm.GetText("SCANSET_FNBTN_TAB");
            this.FuncBtn_Enter.Content = tm.GetText("SCANSET_FNBTN_ENTER");
            this.FuncBtn_Escape.Content = tm.GetText("SCANSET_FNBTN_ESCAPE");
            this.FuncBtn_Backspace.Content = tm.GetText("SCANSET_FNBTN_BACKSPACE");
            this.FuncBtn_Nothing.Content = tm.GetText("SCANSET_FNBTN_NOTHING");
            this.FuncBtn_PasteText.Content = tm.GetText("SCANSET_FNBTN_PASTETEXT");
            // The box keeps the profile's stored string; only a profile without one shows the
            // localized default.
            this.PasteTextInputBox.Text = this.Profile?.FunctionButtonString ?? tm.GetText("SCANSET_FNBTN_PASTETEXTTEXT");

            this.TxtStrokeSepLbl.Content = tm.GetText("SCANSET_TEXTSTROKESEP");
            this.Stroke_Tab.Content = tm.GetText("SCANSET_TEXTSTROKE_TAB");
            this.Stroke_Enter.Content = tm.GetText("SCANSET_TEXTSTROKE_ENTER");
            this.Stroke_Space.Content = tm.GetText("SCANSET_TEXTSTROKE_SPACE");
            this.Stroke_Nothing.Content = tm.GetText("SCANSET_TEXTSTROKE_NOTHING");

            this.AppSettingsLbl.Content = tm.GetText("SCANSET_APP_SETTINGS");
            this.PlaySoundChkBox.Content = tm.GetText("SCANSET_PLAY_SOUND");
            this.ShowSplashChkBox.Content = tm.GetText("SCANSET_SHOW_SPLASH");
            this.RemoveTrailingHyphenChkBox.Content = tm.GetText("SCANSET_REMOVE_TRAILING_HYPHEN");

            this.DoubleButtnLbl.Content = tm.GetText("SCANSET_FNBTN") + " - " + tm.GetText("SCANSET_DBLCLK");

            // The combo box is cleared and refilled so a language change does not append duplicate
            // entries; the order must stay Nothing at index 0 and text/barcode at index 1, because
            // UpdateGUI and DoubleBtnBox_SelectedIndexChanged map those indexes to
            // DoubleClickBehavior values.
            this.DoubleBtnBox.Items.Clear();
            this.DoubleBtnBox.Items.Add(tm.GetText("SCANSET_FNBTN_NOTHING"));
            string TextAndBarcode = String.Format(tm.GetText("SCANSET_TEXTANDDIGITS") + " <-> " + tm.GetText("SCANSET_BARCODE"));
            this.DoubleBtnBox.Items.Add(TextAndBarcode);

        }

        /// <summary>
        /// Sets the is checked.
        /// </summary>
        /// <param name="rbtn">The RBTN.</param>
        /// <param name="currSetting">The curr setting.</param>
        private void SetIsChecked(RadioButton rbtn, int currSetting)
        {
            // Each radio button's Tag holds the numeric enum value it stands for, so the XAML Tags
            // must match the enum values exactly. For example, a Tag of 5 is checked only when the
            // current mode is 5.
            rbtn.IsChecked = (Convert.ToInt32(rbtn.Tag) == currSetting);
        }

        /// <summary>
        /// Event handler for character and font group.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CharFontGrp_Click(object sender, RoutedEventArgs e)
        {
            // The handlers defer work through Dispatcher.BeginInvoke, so the profile is updated
            // after the click handler returns, not while it runs.
            GenDelegate del = delegate()
            {
                int mode = Convert.ToInt32(((RadioButton)sender).Tag);
                // The Tag is cast straight to the enum with no range check; a Tag that has no
                // matching member still produces a value, just not a named one.
                ReadMode.QuanoRexReadingMode crm = (ReadMode.QuanoRexReadingMode)mode;
                this.Profile.PenReadMode = new ReadMode(crm);
            };
            Dispatcher.BeginInvoke(del, DispatcherPriority.Normal, new object[0]);
        }

        /// <summary>
        /// Event handler for function button group.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void FuncBtnGrp_Click(object sender, RoutedEventArgs e)
        {
            GenDelegate del = delegate()
            {
                int mode = Convert.ToInt32(((RadioButton)sender).Tag);
                FunctionButtonMode.FunctionButtonBehavior behavior = (FunctionButtonMode.FunctionButtonBehavior)mode;
                this.Profile.ButtonMode = new FunctionButtonMode(behavior);

                // Tag 5 is the paste-text behaviour. Only that choice enables the paste box; every
                // other choice dims it to half opacity and disables it.
                if (Convert.ToInt32(((RadioButton)sender).Tag) == (int)FunctionButtonMode.FunctionButtonBehavior.STRING) // Paste Text was selected
                {
                    PasteTextDockPanel.Opacity = 1;
                    PasteTextDockPanel.IsEnabled = true;
                    this.PasteTextInputBox.Enabled = true;
                    // Focus goes to the hosted Windows Forms box so the user can type the paste
                    // text straight after choosing the option.
                    this.PasteTextInputBox.Focus();
                }
                else
                {
                    PasteTextDockPanel.Opacity = .5;
                    PasteTextDockPanel.IsEnabled = false;
                }
            };
            Dispatcher.BeginInvoke(del, DispatcherPriority.Normal, new object[0]);
        }

        /// <summary>
        /// Event handler for text stroke group.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void StrokeGrp_Click(object sender, RoutedEventArgs e)
        {
            GenDelegate del = delegate()
            {
                int mode = Convert.ToInt32(((RadioButton)sender).Tag);
                TextStrokeSeparatorMode.TextStrokeSeparator separator = (TextStrokeSeparatorMode.TextStrokeSeparator)mode;
                this.Profile.TextSepMode = new TextStrokeSeparatorMode(separator);
            };
            Dispatcher.BeginInvoke(del, DispatcherPriority.Normal, new object[0]);
        }

        /// <summary>
        /// Updates the GUI.
        /// </summary>
        public void UpdateGUI()
        {
            // Every change is queued on the dispatcher, so callers on other threads may call this
            // and the controls are still touched only on the UI thread.
            GenDelegate del = delegate()
            {
                dbg_msg.trace("ScanSettingsControl::UpdateGUI()");
                // With a null profile the page keeps whatever state it already shows.
                if (this.Profile != null)
                {
                    SetIsChecked(this.FuncBtn_Backspace, (int)this.Profile.ButtonMode.Mode);
                    SetIsChecked(this.FuncBtn_Enter, (int)this.Profile.ButtonMode.Mode);
                    SetIsChecked(this.FuncBtn_Escape, (int)this.Profile.ButtonMode.Mode);
                    SetIsChecked(this.FuncBtn_Nothing, (int)this.Profile.ButtonMode.Mode);
                    SetIsChecked(this.FuncBtn_PasteText, (int)this.Profile.ButtonMode.Mode);

                    // The paste panel state is derived from the radio button that was just set, so
                    // this check must come after the FuncBtn_PasteText update.
                    if (this.FuncBtn_PasteText.IsChecked == true)
                    {
                        PasteTextDockPanel.Opacity = 1;
                        PasteTextDockPanel.IsEnabled = true;
                    }
                    else
                    {
                        PasteTextDockPanel.Opacity = .5;
                        PasteTextDockPanel.IsEnabled = false;
                    }

                    this.PasteTextInputBox.Text = this.Profile.FunctionButtonString;

                    SetIsChecked(this.FuncBtn_Tab, (int)this.Profile.ButtonMode.Mode);
                    SetIsChecked(this.CharFont_CMC7, (int)this.Profile.PenReadMode.Mode);
                    SetIsChecked(this.CharFont_Digits, (int)this.Profile.PenReadMode.Mode);
                    SetIsChecked(this.CharFont_E13B, (int)this.Profile.PenReadMode.Mode);
                    SetIsChecked(this.CharFont_OCRA, (int)this.Profile.PenReadMode.Mode);
                    SetIsChecked(this.CharFont_TextAndDigits, (int)this.Profile.PenReadMode.Mode);
                    SetIsChecked(this.CharFont_Barcode, (int)this.Profile.PenReadMode.Mode);
                    SetIsChecked(this.Stroke_Tab, (int)this.Profile.TextSepMode.Mode);
                    SetIsChecked(this.Stroke_Enter, (int)this.Profile.TextSepMode.Mode);
                    SetIsChecked(this.Stroke_Nothing, (int)this.Profile.TextSepMode.Mode);
                    SetIsChecked(this.Stroke_Space, (int)this.Profile.TextSepMode.Mode);

                    this.PlaySoundChkBox.IsChecked = this.Profile.PlaySound;
                    this.ShowSplashChkBox.IsChecked = this.Profile.ShowSplash;
                    this.RemoveTrailingHyphenChkBox.IsChecked = this.Profile.RemoveTrailingHyphen;
                    
                    // Double-click behaviours other than these two leave the combo box selection
                    // unchanged.
                    if(this.Profile.ClickClickMode.Mode == DoubleClickMode.DoubleClickBehavior.NOTHING)
                        this.DoubleBtnBox.SelectedIndex = 0;
                    else if (this.Profile.ClickClickMode.Mode == DoubleClickMode.DoubleClickBehavior.TEXTBARCODE)
                        this.DoubleBtnBox.SelectedIndex = 1;
                }
            };
            Dispatcher.BeginInvoke(del, DispatcherPriority.Normal, new object[0]);
        }

        /// <summary>
        /// Handles the Click event of the PlaySoundChkBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void PlaySoundChkBox_Click(object sender, RoutedEventArgs e)
        {
            GenDelegate del = delegate()
            {
                this.Profile.PlaySound = this.PlaySoundChkBox.IsChecked.Value;
            };
            Dispatcher.BeginInvoke(del, DispatcherPriority.Normal, new object[0]);
        }

        /// <summary>
        /// Handles the Click event of the ShowSplashChkBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void ShowSplashChkBox_Click(object sender, RoutedEventArgs e)
        {
            GenDelegate del = delegate()
            {
                this.Profile.ShowSplash = this.ShowSplashChkBox.IsChecked.Value;
            };
            Dispatcher.BeginInvoke(del, DispatcherPriority.Normal, new object[0]);
        }

        /// <summary>
        /// Handles the Click event of the RemoveTrailingHyphen control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void RemoveTrailingHyphenChkBox_Click(object sender, RoutedEventArgs e)
        {
            GenDelegate del = delegate()
            {
                this.Profile.RemoveTrailingHyphen = this.RemoveTrailingHyphenChkBox.IsChecked.Value;
            };
            Dispatcher.BeginInvoke(del, DispatcherPriority.Normal, new object[0]);
        }

        /// <summary>
        /// Handles the KeyUp event of the PaseTextInputBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
        private void PaseTextInputBox_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            GenDelegate del = delegate()
            {
                // The static mutex serialises writes of the paste string across every instance of
                // this control.
                mut.WaitOne();
                // The string is saved on each key release, so the profile always follows the box
                // without needing a commit step.
                this.Profile.FunctionButtonString = this.PasteTextInputBox.Text;
                mut.ReleaseMutex();
            };
            Dispatcher.BeginInvoke(del, DispatcherPriority.Normal, new object[0]);
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the DoubleBtnBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DoubleBtnBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Unlike the other handlers this runs synchronously. Setting SelectedIndex in
            // UpdateGUI also raises it, so loading a profile writes ClickClickMode straight back;
            // an index of -1 (no entry selected, as while UpdateUITexts refills the box) leaves
            // the profile's ClickClickMode as it is.
            if (this.DoubleBtnBox.SelectedIndex == -1)
                return;
            DoubleClickMode dc = new DoubleClickMode();
            
            if(this.DoubleBtnBox.SelectedIndex == 0)
                dc.Mode = DoubleClickMode.DoubleClickBehavior.NOTHING;
            else if (this.DoubleBtnBox.SelectedIndex == 1)
                dc.Mode = DoubleClickMode.DoubleClickBehavior.TEXTBARCODE;
            
            this.Profile.ClickClickMode = dc;
        }

        /// <summary>
        /// Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Advanced mode is read only when the control loads, so switching modes later has no
            // effect until the control loads again.
            if (MainWindow.IsAdvancedMode)
            {
                CharAndFontPanel.Visibility = Visibility.Visible;
                TextSepPanel.Visibility = Visibility.Visible;
                AppSettingsPanel.Visibility = Visibility.Visible;
            } 
            else
            {
                CharAndFontPanel.Visibility = Visibility.Hidden;
                TextSepPanel.Visibility = Visibility.Hidden;
                AppSettingsPanel.Visibility = Visibility.Hidden;
            }
        }
        #endregion Methods 
    }
}
