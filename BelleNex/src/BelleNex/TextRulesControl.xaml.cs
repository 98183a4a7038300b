/*
 * Dialog window for editing the default scan rules, which are replace/with string pairs, and the
 * fixed rule checkboxes. The constructor loads the rules stored in the settings into the ScanRules
 * singleton. UpdateUITexts then sets the texts and fills the grid from an ObservableCollection
 * copy of that rule list. The add, edit and delete buttons change only that collection. Nothing is
 * written back until OK: it stores the checkboxes, pushes the grid's rules into ScanRules and
 * saves them as a string in the settings. Closing the window any other way discards the edits.
 */
namespace BelleNex
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using QuanoRex.Util;

  public partial class TextRulesControl : System.Windows.Window, ITextManagerInterface
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public TextRulesControl()
    {
      InitializeComponent();


      // Must come before UpdateUITexts, which reads the rule list back from ScanRules to fill the
      // grid.
      ScanRules.GetInstance().SetScanRules(ScanRules.ScanMode.DEFAULT, MainWindow.CurAppSettings.ScanRulesDefault);
      
      this.UpdateUITexts();

      this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
    }
    #region ITextManagerInterface methods

    public void UpdateUITexts()
    {
      TextManager tm = TextManager.GetInstance();

      this.Title = tm.GetText("TEXTRULES_WINDOW_TITLE");
      button_OK.Content = tm.GetText("TXT_BUTTON_OK");
      
      // Each call replaces the grid's collection with the rules held in ScanRules, so grid edits
      // not yet saved with OK are lost.
      textRulesDisplay = new ObservableCollection<ScanRules.ScanRule>(this.GetTextRules());
      this.dataGridView_Rules.ItemsSource = textRulesDisplay ;

      // Column 0 shows a rule's inStr and column 1 its outStr; the column order in the grid must
      // match.
      var binding = new System.Windows.Data.Binding("inStr");
      var column = (System.Windows.Controls.DataGridTextColumn)this.dataGridView_Rules.Columns[0];
      column.Binding = binding;
      column.Header = tm.GetText("TEXTRULES_COL_HEADER_REPLACE");
      labelReplace.Content = tm.GetText("TEXTRULES_COL_HEADER_REPLACE");

      binding = new System.Windows.Data.Binding("outStr");
      column = (System.Windows.Controls.DataGridTextColumn)this.dataGridView_Rules.Columns[1];
      column.Binding = binding;
      column.Header = tm.GetText("TEXTRULES_COL_HEADER_WITH");
      labelWith.Content = tm.GetText("TEXTRULES_COL_HEADER_WITH");

      // update checkboxes 
      groupBoxScanRules.Header = tm.GetText("TEXTRULES_GROUPBOX_SCANRULES");
      groupBoxPredefinedRules.Header = tm.GetText("TEXTRULES_GROUPBOX_PREDEFINEDRULES");
      groupBoxSpecialRules.Header = tm.GetText("TEXTRULES_GROUPBOX_CUSTOMRULES");
      
      checkBoxRemoveSpace.Content = tm.GetText("TEXTRULES_CHECKBOX_REMOVESPACE");
      checkBoxRemoveAllButDigits.Content = tm.GetText("TEXTRULES_CHECKBOX_REMOVEALLBUTDIGITS");
      checkBoxRemoveAllButCharAndDigits.Content = tm.GetText("TEXTRULES_CHECKBOX_REMOVEALLBUTCHARANDDIGITS");
      checkBox_ApplyRules.Content = tm.GetText("TEXTRULES_CHECKBOX_APPLYRULES");

      // buttons 
      button_AddRule.Content = tm.GetText("TEXTRULES_BUTTON_ADD");
      button_EditRule.Content = tm.GetText("TEXTRULES_BUTTON_EDIT");
      button_DeleteRule.Content = tm.GetText("TEXTRULES_BUTTON_DELETE");

      checkBoxRemoveSpace.IsChecked = MainWindow.CurAppSettings.RuleRemoveSpace;
      checkBoxRemoveAllButDigits.IsChecked = MainWindow.CurAppSettings.RuleRemoveAllButDigits;
      checkBoxRemoveAllButCharAndDigits.IsChecked = MainWindow.CurAppSettings.RuleRemoveAllButCharsAndDigits;
      checkBox_ApplyRules.IsChecked = MainWindow.CurAppSettings.UseScanRules;
    }

    #endregion

    ObservableCollection<ScanRules.ScanRule> textRulesDisplay;
    private System.Collections.Generic.IList<ScanRules.ScanRule> GetTextRules()
    {
      return ScanRules.GetInstance().GetRuleList(ScanRules.ScanMode.DEFAULT);
    }

    public void SetStartupLocation(System.Windows.WindowStartupLocation location)
    {
      // Overrides the CenterScreen set in the constructor; WPF applies it only if set before the
      // window is shown.
      this.WindowStartupLocation = location;
    }


    private void buttonOK_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      MainWindow.CurAppSettings.RuleRemoveSpace = (bool)checkBoxRemoveSpace.IsChecked;
      MainWindow.CurAppSettings.RuleRemoveAllButDigits = (bool)checkBoxRemoveAllButDigits.IsChecked;
      MainWindow.CurAppSettings.RuleRemoveAllButCharsAndDigits = (bool)checkBoxRemoveAllButCharAndDigits.IsChecked;
      MainWindow.CurAppSettings.UseScanRules = (bool)checkBox_ApplyRules.IsChecked;

      // OfType keeps only ScanRule items, dropping any other grid entry such as the new-row
      // placeholder. The list must be stored first, because the next line serializes what
      // ScanRules holds.
      ScanRules.GetInstance().SetRuleList(ScanRules.ScanMode.DEFAULT, dataGridView_Rules.Items.OfType<ScanRules.ScanRule>().ToList());
      MainWindow.CurAppSettings.ScanRulesDefault = ScanRules.GetInstance().GetScanRulesAsString(ScanRules.ScanMode.DEFAULT);

      this.Close();
    }

    private void button_EditRule_Click(object sender, System.EventArgs e)
    {
      // Needs exactly one selected rule and a non-empty replace text; the with text may be empty.
      if (dataGridView_Rules.SelectedItems.Count == 1 && textBoxReplace.Text.Length > 0)
      {
        ScanRules.ScanRule newRule = new ScanRules.ScanRule(textBoxReplace.Text, textBoxWith.Text);
        // Assigning by index replaces the item in the collection, so the grid shows the new rule
        // in the same place.
        textRulesDisplay[textRulesDisplay.IndexOf((ScanRules.ScanRule)dataGridView_Rules.SelectedItem)] = newRule;
      }
    }

    private void button_AddRule_Click(object sender, System.EventArgs e)
    {
      // No duplicate check: the same pair can be added more than once.
      if (textBoxReplace.Text.Length > 0)
      {
        ScanRules.ScanRule newRule = new ScanRules.ScanRule(textBoxReplace.Text, textBoxWith.Text);
        textRulesDisplay.Add(newRule);
      }

    }


    private void button_DeleteRule_Click(object sender, System.EventArgs e)
    {
      // The selected rule itself is removed from textRulesDisplay, the grid's ItemsSource; the
      // grid's SelectedIndex follows its sorted view, not this collection.
      if (dataGridView_Rules.SelectedItems.Count == 1)
        textRulesDisplay.Remove((ScanRules.ScanRule)dataGridView_Rules.SelectedItem);
    }

    private void dataGridView_Rules_SelectionChanged(object sender, System.EventArgs e)
    {
      // Edit and delete are enabled for any selection, but the text boxes are filled only when
      // exactly one rule is selected.
      button_EditRule.IsEnabled = dataGridView_Rules.SelectedItems.Count > 0;
      button_DeleteRule.IsEnabled = dataGridView_Rules.SelectedItems.Count > 0;

      if (dataGridView_Rules.SelectedItems.Count == 1)
      {
        ScanRules.ScanRule rule = dataGridView_Rules.SelectedItem as ScanRules.ScanRule;
        textBoxReplace.Text = rule.inStr;
        textBoxWith.Text = rule.outStr;
      }
    }

    private void textBoxReplace_TextChanged(object sender, System.EventArgs e)
    {
      // Adding is possible only with a non-empty replace text, which matches the check in
      // button_AddRule_Click.
      if (textBoxReplace.Text.Length > 0)
        button_AddRule.IsEnabled = true;
      else
        button_AddRule.IsEnabled = false;
    }

    private void textBoxWith_TextChanged(object sender, System.Windows.RoutedEventArgs e)
    {

    }

    private void checkBox_ApplyRules_CheckedChanged(object sender, EventArgs e)
    {

    }
  }
}
