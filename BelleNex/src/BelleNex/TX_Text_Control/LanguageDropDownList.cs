/*
 * Manages the short list of OCR reading languages shown in a drop-down, and keeps it in step with
 * the settings' ShortLangList and the active profile's AbbyyReadingLangs.
 * LoadShortAbbyyListDropDown rebuilds the shared itemSource collection from those two lists.
 * AddLanguageToShortListClick lets the user pick languages in a modal dialog, saves the new short
 * list and reloads the drop-down. SetShortAbbyyList writes the selected entries back to the active
 * profile. Languages are stored as integer ids, kept as strings in the short list, and converted
 * to and from display names through AbbyyLangManager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using QuanoRex.Util;
using BelleNex.GUI_logic;

namespace BelleNex.TX_Text_Control
{
  class OCRLanguage
  {

    /// <summary>
    /// Always the same instance: methods clear and refill it, so bindings to
    /// GlobalOCRLanguageSource see the changes.
    /// </summary>
    ObservableNodeList itemSource = new ObservableNodeList();
        
    public ObservableNodeList GlobalOCRLanguageSource
    {
      // Assignments are ignored; the property always returns itemSource.
      set
      { }
      get
      {
        return itemSource;
      }
    }
    public ObservableNodeList LoadShortAbbyyListDropDown()
    {
      itemSource.Clear();

      // Check dynamic profile read language list
      foreach (int langId in ProfileManager.Instance().ActiveProfile.AbbyyReadingLangs)
      {
        if (!Settings.CurAppSettings.ShortLangList.Contains(langId.ToString()))
        {
          Settings.CurAppSettings.ShortLangList.Add(langId.ToString());
        }
      }

      foreach (string strItemAbbyyId in Settings.CurAppSettings.ShortLangList)
      {
        int itemAbbyyId = int.Parse(strItemAbbyyId);
        string displayLang = AbbyyLangManager.GetInstance().GetDisplayLang(itemAbbyyId);
        Node langNode = new Node(displayLang);
        if (ProfileManager.Instance().ActiveProfile.AbbyyReadingLangs.Contains(itemAbbyyId))
        {
          langNode.IsSelected = true;
        }
        itemSource.Add(langNode);
      }

      return itemSource;
    }

    public void AddLanguageToShortListClick()
    {
      ShortLangListDialog dialog = new ShortLangListDialog();
      List<string> availableLangList = new List<string>();
      availableLangList.AddRange(AbbyyLangManager.GetInstance().GetAllAvalibleLanguages2());
      availableLangList.Sort();

      List<MainWindow.LangCheck> langChecklist = new List<MainWindow.LangCheck>();

      foreach (string languageAbbyy in availableLangList)
      {
        if (languageAbbyy != null)
        {
          MainWindow.LangCheck langAndCheck = new MainWindow.LangCheck();
          langAndCheck.Name = languageAbbyy;
          langAndCheck.Check = Settings.CurAppSettings.ShortLangList.Contains(AbbyyLangManager.GetInstance().GetAbbyyIntIdFromDisplayLang(languageAbbyy).ToString());
          langChecklist.Add(langAndCheck);
        }
      }

      dialog.availableLangList.Items.Clear();
      dialog.availableLangList.ItemsSource = langChecklist;

      dialog.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
      dialog.Topmost = true;

      // Blocks until the dialog closes; the dialog edits the Check flags in langChecklist
      // directly.
      dialog.ShowDialog();

      // Update profile if new languages were added
      {
        List<string> NewShortLangList = new List<string>();
        foreach (MainWindow.LangCheck langAndCheck in langChecklist)
        {
          if (langAndCheck.Check == true)
          {
            NewShortLangList.Add(AbbyyLangManager.GetInstance().GetAbbyyIntIdFromDisplayLang(langAndCheck.Name).ToString());
          }
        }
        // If nothing is checked, the short list and profile are left as they were.
        if (NewShortLangList.Count > 0)
        {
          {
            List<int> ProfileLangList = new List<int>();
            foreach (String strAbbyyLangId in NewShortLangList)
            {
              // Only ids that are new to the short list are appended to the profile, which is
              // loaded by the name "default".
              if (!Settings.CurAppSettings.ShortLangList.Contains(strAbbyyLangId))
              {
                ProfileLangList.Add(int.Parse(strAbbyyLangId));
              }
            }
            if (ProfileLangList.Count > 0)
            {
              QuanoRexProfileSettings profileSettings = ProfileManager.Instance().LoadProfile("default");
              if (profileSettings != null)
              {
                profileSettings.AbbyyReadingLangs.AddRange(ProfileLangList);
              }
            }
          }
          Settings.CurAppSettings.ShortLangList.Clear();
          // The old list is replaced only after the comparison above, which still needs the old
          // contents.
          Settings.CurAppSettings.ShortLangList.AddRange(NewShortLangList.ToArray());
          Settings.CurAppSettings.Save();
          this.LoadShortAbbyyListDropDown();
        }
      }
    }

    public void SetShortAbbyyList()
    {
      List<int> ocrReadingLangAbbyyIds = new List<int>();
      foreach (object item in itemSource)
      {
        try
        {
          Node lang = (Node)item;
          if (lang.IsSelected == true)
          {
            int selectedAbbyyId = AbbyyLangManager.GetInstance().GetAbbyyIntIdFromDisplayLang(lang.Title);
            // An id of -1 is skipped, since no id was found for that display name.
            if (selectedAbbyyId != -1)
            {
              ocrReadingLangAbbyyIds.Add(selectedAbbyyId);
            }
          }
        }
        catch (System.InvalidCastException)
        {

        }
      }
      // An empty selection leaves the profile's languages unchanged.
      if (ocrReadingLangAbbyyIds.Count > 0)
      {
        ProfileManager.Instance().ActiveProfile.AbbyyReadingLangs = ocrReadingLangAbbyyIds;
      }
    }
  }


  public class Node
  {
    public Node(String title)
    {
      this.Title = title;
    }
    public String Title { get; set; }

    public bool IsSelected { get; set; }
  }

  public class ObservableNodeList : ObservableCollection<Node>
  {
    public ObservableNodeList()
      : base()
    { }

    /// <summary>
    /// Joins the titles of selected nodes. For selected "A" and "B" it builds "A, B, ", and TrimEnd
    /// strips the trailing ", " to give "A, B".
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      foreach (Node n in Items)
      {
        if (n.IsSelected)
        {
          sb.Append(n.Title);
          sb.Append(", ");
        }
      }
      return sb.ToString().TrimEnd(' ', ',');
    }
  }
}
