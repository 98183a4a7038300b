/*
 * Lets the user pick OCR reading languages by moving display names between an available list and a
 * selected list, with buttons or by drag and drop. Both list boxes are bound to observable
 * collections that UpdateGUI rebuilds on the dispatcher from Profile.AbbyyReadingLangs, removing
 * selected names from the available list. Each change sets NewLangSet. ApplyLangSettingsToProfile
 * then maps the selected names back to integer ids under Profile.abbyy_lock and stores them on the
 * profile. A language change in MainWindow refreshes the labels and rebuilds both lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using QuanoRex.Util;
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace BelleNex
{
    public partial class OcrSettingsControl : UserControl, ITextManagerInterface
    {
        #region Public methods
        public OcrSettingsControl()
        {
            InitializeComponent();

            Profile.LangPropertyChanged += new PropertyChangedEventHandler(profile_LangPropertyChanged);
            
            // A null property name sorts by the items themselves, so the available view stays
            // alphabetical even when Drop appends a name to the end of the collection.
            AvailableLangLB.Items.SortDescriptions.Add(new SortDescription(null, ListSortDirection.Ascending));
        }

        /// <summary>
        /// Updates the texts displayed depending on which UI language-preferens is.
        /// 
        /// If you need to update texts by codebehind, you should implement ITextManager.
        /// Look at TextManager for information on which keys are available in the resuorce-file
        /// </summary>
        public void UpdateUITexts()
        {
            TextManager textManager = TextManager.GetInstance();

            this.AvailableLangTB.Text = textManager.GetText("OCRSET_AVAILLANGS");
            this.SelOcrLangTB.Text = textManager.GetText("OCRSET_SELOCRLANG");
            LangSettingsLbl.Content = textManager.GetText("PROFILE_LANG_SETTINGS");
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Finds the data item under a point. It hit-tests the list box, then climbs the visual
        /// tree from the hit element until ItemContainerGenerator recognizes an item container. It
        /// returns null when nothing is hit, when the climb reaches the list box itself, or when a
        /// parent is not a UIElement.
        /// </summary>
        private static object GetObjectDataFromPoint(ListBox source, Point point)
        {
            UIElement element = null;

            element = source.InputHitTest(point) as UIElement;
            if (element != null)
            {
                object data = DependencyProperty.UnsetValue;
                while (data == DependencyProperty.UnsetValue)
                {
                    if (element != null)
                    {
                        data = source.ItemContainerGenerator.ItemFromContainer(element);
                        if (data == DependencyProperty.UnsetValue)
                            element = VisualTreeHelper.GetParent(element) as UIElement;

                        // Reaching the list box means the point lay outside every item container.
                        if (element == source)
                            return null;
                    }
                    else
                    {
                        return null;
                    }
                }

                if (data != DependencyProperty.UnsetValue)
                    return data;
            }

            return null;
   }

        /// <summary>
        /// Moves the dragged name from dragSource into the target list; a drop back onto the same
        /// list is ignored.
        /// </summary>
        private void listbox_Drop(object sender, DragEventArgs e)
        {
            ListBox parent = (ListBox)sender;
            if (dragSource != parent)
            {
                object data = e.Data.GetData(this.dragType);
                // Keeps at least one selected language: dragging the only entry out of
                // SelectedLangLB does nothing.
                if (dragSource == this.SelectedLangLB && ((IList)dragSource.ItemsSource).Count == 1)
                {
                    return;
                }
                ((IList)dragSource.ItemsSource).Remove(data);
                // Adding only when the name is missing avoids duplicates, and NewLangSet is raised
                // only when something was actually added.
                if (!((IList)parent.ItemsSource).Contains((string)data))
                {
                    ((IList)parent.ItemsSource).Add((string)data);
                    NewLangSet = true;
                }
            }
        }

        /// <summary>
        /// Every press records this list box as dragSource, even when no item is under the cursor.
        /// </summary>
        private void listbox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ListBox listBox = (ListBox)sender;
            this.dragSource = listBox;
            object data = OcrSettingsControl.GetObjectDataFromPoint(listBox, e.GetPosition(listBox));
            if (data != null)
            {
                // The runtime type becomes the data format key that Drop passes to GetData.
                this.dragType = data.GetType();
                // DoDragDrop blocks until the drag ends, so any Drop has already run and the next
                // call commits its change.
                DragDrop.DoDragDrop(listBox, data, DragDropEffects.Copy | DragDropEffects.Move);
                ApplyLangSettingsToProfile();
            }
        }

        private void SelLangDoneBtn_Click(object sender, RoutedEventArgs e)
        {
            ApplyLangSettingsToProfile();
        }

        /// <summary>
        /// Does nothing unless NewLangSet is true. Each selected display name is converted to an
        /// integer id, and names that map to -1 are skipped: if one of two names maps to -1, the
        /// profile gets a one-element list. An empty selected list leaves the profile's languages
        /// unchanged, yet NewLangSet is still cleared.
        /// </summary>
        private void ApplyLangSettingsToProfile()
        {
            // Shares abbyy_lock with UpdateGUI, which reads AbbyyReadingLangs under the same lock.
            lock (Profile.abbyy_lock)
            {
                if (NewLangSet == true)
                {
                    WaitCursor waitCursor = new WaitCursor();
                    if (SelectedLangLB.Items.Count > 0)
                    {
                        List<int> langList = new List<int>();
                        int intLang = -1;
                        foreach (string lang in SelectedLangLB.Items)
                        {
                            intLang = AbbyyLangManager.GetInstance().GetAbbyyIntIdFromDisplayLang(lang);
                            if (intLang != -1)
                            {
                                langList.Add(intLang);
                            }
                        }
                        // Replaces the profile's list with a new instance rather than editing the
                        // old one.
                        this.Profile.AbbyyReadingLangs = langList;
                    }
                    waitCursor.Dispose();
                    NewLangSet = false;
                }
            }
        }

        private void profile_LangPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Removed first, so a control that is loaded again keeps a single handler.
            MainWindow.applicationLanguageChangeEvent -= new GenDelegate(MainWindow_applicationLanguageChangeEvent);
            MainWindow.applicationLanguageChangeEvent += new GenDelegate(MainWindow_applicationLanguageChangeEvent);

            UpdateUITexts();
        }

        /// <summary>
        /// Refreshes the labels and rebuilds both lists when the application language changes.
        /// </summary>
        void MainWindow_applicationLanguageChangeEvent()
        {
            avLangList.Clear();
            UpdateUITexts();
            UpdateGUI();
        }

        /// <summary>
        /// Updates all controls based on da profile
        /// </summary>
        public void UpdateGUI()
        {
            dbg_msg.trace("OCRSettingsControl::UpdateGUI()");
            // BeginInvoke queues the rebuild on the control's dispatcher, so it runs later on the
            // UI thread; callers such as AddBtn_Click return before the lists change.
            GenDelegate uiupdate = delegate()
            {
                avLangList.Clear();
                
                if (avLangList.Count == 0)
                {
                    List<string> availableLangs = new List<string>();
                    // The full catalogue is loaded and sorted, then each language already in the
                    // profile is removed from it, so selected names do not also appear as
                    // available.
                    availableLangs.AddRange(AbbyyLangManager.GetInstance().GetAllAvalibleLanguages2());
                    availableLangs.Sort();
                    foreach (string availableLang in availableLangs)
                    {
                        avLangList.Add(availableLang);
                    }
                }

                selLangList.Clear();
                if (Profile != null && Profile.AbbyyReadingLangs != null)
                {
                    lock (Profile.abbyy_lock)
                    {
                        // GetDisplayLang turns each id into a display name, and the same name is
                        // used to remove it from the available list.
                        foreach (int lang in Profile.AbbyyReadingLangs)
                        {
                            selLangList.Add(AbbyyLangManager.GetInstance().GetDisplayLang(lang));
                            avLangList.Remove(AbbyyLangManager.GetInstance().GetDisplayLang(lang));
                        }
                    }
                }
                // The same collection instances are reassigned to the list boxes on every rebuild.
                AvailableLangLB.ItemsSource = avLangList;
                SelectedLangLB.ItemsSource = selLangList;
            };
            this.Dispatcher.BeginInvoke(uiupdate, DispatcherPriority.Normal);
        }

        #endregion

        #region Member variables
        /// <summary>
        /// List box where the current drag began; Drop compares it with the target.
        /// </summary>
        private ListBox dragSource;
        private Type dragType;
        /// <summary>
        /// Set by every edit and cleared once the profile is updated.
        /// </summary>
        private bool newLangSet = false;
        private ObservableCollection<string> avLangList = new ObservableCollection<string>();
        private ObservableCollection<string> selLangList = new ObservableCollection<string>();

        /// <summary>
        /// Holds default settings until a caller assigns Profile.
        /// </summary>
        private QuanoRexProfileSettings profile = new QuanoRexProfileSettings();

        #endregion

        #region Properties

        public QuanoRexProfileSettings Profile { get { return this.profile; } set { this.profile = value; } }
        public bool NewLangSet { get { return this.newLangSet; } set { this.newLangSet = value; } }


        #endregion

        /// <summary>
        /// Adds the highlighted available name to the selected list, stores the result, then
        /// rebuilds. Once the name is stored in the profile, that rebuild removes it from the
        /// available list.
        /// </summary>
        private void AddBtn_Click(object sender, RoutedEventArgs e)
        {
            object itemToMove = AvailableLangLB.SelectedItem;
            if (itemToMove != null)
            {
                ((IList)SelectedLangLB.ItemsSource).Add(itemToMove);
                NewLangSet = true;
                ApplyLangSettingsToProfile();
                UpdateGUI();
            }
        }

        /// <summary>
        /// Removing the last selected name leaves the profile unchanged, so the rebuild that
        /// follows puts it back in the selected list.
        /// </summary>
        private void RemoveBtn_Click(object sender, RoutedEventArgs e)
        {
            object itemToMove = SelectedLangLB.SelectedItem;
            if (itemToMove != null)
            {
                ((IList)SelectedLangLB.ItemsSource).Remove(itemToMove);
                NewLangSet = true;
                ApplyLangSettingsToProfile();
                UpdateGUI();
            }
        }
    }
}
