/*
 * Shows the list of downloadable add-ons in a stack panel. The constructor loads the localized
 * texts, shows the "updating" message, subscribes to its own list-updated event and then starts a
 * background thread that fetches the add-on list from the web service. When the fetch finishes,
 * that thread raises the event. The handler then hands the work to the UI dispatcher, which
 * rebuilds one AddOn control per entry. The field mAddOnList is shared between the worker thread,
 * which assigns it, and the dispatcher callback, which reads it.
 */
namespace BelleNex
{
  using QuanoRex.Util;
  using System;
  using System.Collections.Generic;
  using System.Windows.Controls;
  using System.Windows.Threading;

  /// <summary>
  /// Control to show available add-ons
  /// </summary>
  public partial class AddOnsControl : System.Windows.Controls.UserControl, ITextManagerInterface
  {
    private event EventHandler addOnListUpdated;
    /// <summary>
    /// Filled by UpdateUITexts; it stays empty until that has run.
    /// </summary>
    private string updatingAddOnList = "";
    private string noAddOnsFound = "";
    private IList<ApplicationInfoObject> mAddOnList = new List<ApplicationInfoObject>();

    public AddOnsControl()
    {
      InitializeComponent();
      MainWindow.applicationLanguageChangeEvent += new GenDelegate(this.MainWindow_applicationLanguageChangeEvent);
      // Must run before the next line, or AddOnInfoText would be set to the still-empty
      // updatingAddOnList.
      this.UpdateUITexts();
      AddOnInfoText.Text = updatingAddOnList;
      // Subscribed before RefreshAddOnList starts the thread, so the completion event always has
      // this handler attached.
      this.addOnListUpdated += new EventHandler(this.AddOnsControl_addOnListUpdated);
      RefreshAddOnList();

    }

    private void AddOnsControl_addOnListUpdated(object sender, EventArgs e)
    {
      this.UpdateListOfAddons();
    }

    private void MainWindow_applicationLanguageChangeEvent()
    {
      this.UpdateUITexts();
    }

    public void UpdateUITexts()
    {
      TextManager text = TextManager.GetInstance();
      QuanoRexAddOnsTextBlock.Text = text.GetText("ADDONS_TITLE");
      updatingAddOnList = text.GetText("ADDONS_UPDATING_LIST");
      noAddOnsFound = text.GetText("ADDONS_NO_ADDONS_FOUND");
    }

    /// <summary>
    /// Builds up to three lines and skips empty fields. With name "X", no provider and info "u",
    /// the result is "X\r\ninfo: u". With an empty name, the text starts with the line break.
    /// </summary>
    private void SetAddOnToolTip(ref AddOn addon)
    {
      string toolTipString = "";
      if (addon.AppObj.ApplicationName != "")
      {
        toolTipString = String.Format("{0}", addon.AppObj.ApplicationName);
      }
      if (addon.AppObj.Provider != "")
      {
        toolTipString += String.Format("\r\nby: {0}", addon.AppObj.Provider);
      }
      if (addon.AppObj.InfoURL != "")
      {
        toolTipString += String.Format("\r\ninfo: {0}", addon.AppObj.InfoURL);
      }
      addon.SetAddOnToolTip(toolTipString);
    }

    /// <summary>
    /// Returns at once; the fetch runs on a new thread and reports back only through
    /// addOnListUpdated.
    /// </summary>
    public void RefreshAddOnList() {
      System.Threading.Thread updateThread = new System.Threading.Thread(() =>
      {
        dbg_msg.trace("RefreshAddOnList start");
        QuanoRexWebComm CTWebComm = new QuanoRexWebComm(null);
        this.mAddOnList = new List<ApplicationInfoObject>();
        // Replaces the list assigned on the previous line with the web service result for type
        // "2".
        this.mAddOnList = CTWebComm.GetAllTalteNixApplicationInfoByType("2");

        // Notify someone interested in updating list of add-ons
        if (this.addOnListUpdated != null)
        {
          this.addOnListUpdated(this, new EventArgs());
        }
        dbg_msg.trace("RefreshAddOnList stop");
      });
      updateThread.Start();
    }
    private void UpdateListOfAddons()
    {
      // Runs on the UI thread, because the caller can be the worker thread and the panel's
      // children may only be touched there.
      GenDelegate dispatcherDelegate = delegate()
      {
        this.AddOnInfoText.Text = "";
        if (mAddOnList.Count > 0)
        {
          // The panel is cleared only when there is a new list, so with an empty result the old
          // controls stay and the no-add-ons text is shown above them.
          this.AddOnsStackPanel.Children.Clear();
          AddOn newAddOnControl;

          foreach (ApplicationInfoObject appObj in mAddOnList)
          {
            newAddOnControl = new AddOn();
            newAddOnControl.AppObj = appObj;

            // Entries without a download URL get no control at all.
            if (appObj.DownloadURL != "")
            {
              SetAddOnToolTip(ref newAddOnControl);
              this.AddOnsStackPanel.Children.Add(newAddOnControl);
            }
          }
        }
        else
        {
          this.AddOnInfoText.Text = noAddOnsFound;
        }
        // Refreshes every AddOn child, including ones kept from an earlier list.
        for (int i = 0; i < this.AddOnsStackPanel.Children.Count; i++)
        {
          if (this.AddOnsStackPanel.Children[i] is AddOn)
          {
            (this.AddOnsStackPanel.Children[i] as AddOn).UpdateGUI();
          }
        }
      };

      this.Dispatcher.BeginInvoke(dispatcherDelegate, DispatcherPriority.Background);
    }

    private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {
           
    }
  }
}
