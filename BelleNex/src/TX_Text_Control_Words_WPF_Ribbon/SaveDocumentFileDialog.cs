/*
 * Wraps the Win32 save dialog with a fixed five-entry filter for Word, legacy Word, RTF, PDF and
 * plain text, and translates between the dialog's FilterIndex and TX Text Control StreamType
 * values. Callers set SelectedFileType and FileName, call ShowDialog, and then read the chosen
 * type and name back.
 */
using System.Windows.Resources;
using Microsoft.Win32;
using TXTextControl;

namespace TX_Text_Control_Words_WPF_Ribbon
{
  class SaveDocumentFileDialog
  {
    #region Member Variables
    private SaveFileDialog _sfd = new SaveFileDialog()
  {
      Filter = FilterString
    };
    #endregion

    #region Member Constants
    /// <summary>
    /// Order matters: FilterIndex is 1-based, so entry 1 is docx through entry 5 txt, matching
    /// cases 1 to 5 in FilterIndexToStreamType.
    /// </summary>
    const string FilterString = "Microsoft Word (*.docx)|*.docx" +
        "|Microsoft Word 97-2003 (*.doc)|*.doc" +
        "|Rich Text Format (*.rtf)|*.rtf" +
        "|Adobe PDF (*.pdf)|*.pdf" +
        "|Plain Unicode Text (*.txt)|*.txt";
    #endregion

    #region Properties
    public bool CheckFileExists
    {
      get { return _sfd.CheckFileExists; }
      set { _sfd.CheckFileExists = value; }
    }
    public StreamType SelectedFileType
    {
      // For the five listed types the round trip holds, for example PlainText gives 5 and 5 gives
      // PlainText.
      get { return FilterIndexToStreamType(_sfd.FilterIndex); }
      set { _sfd.FilterIndex = StreamTypeToFilterIndex(value); }
    }
    public string FileName
    {
      get { return _sfd.FileName; }
      set { _sfd.FileName = value; }
    }
    #endregion

    #region Member Functions
    public bool? ShowDialog()
    {
      // Returns true when the user confirms a file name and false when the dialog is cancelled.
      return _sfd.ShowDialog();
    }
    private StreamType FilterIndexToStreamType(int nIndex)
    {
        // Example: choosing the RTF entry gives FilterIndex 3, which maps to RichTextFormat; any
        // index outside 1 to 8 also falls back to RichTextFormat.
        switch (nIndex)
      {
        case 1:
          return StreamType.WordprocessingML; // docx
        case 2:
          return StreamType.InternalUnicodeFormat; // doc
        case 3:
          return StreamType.RichTextFormat; // rtf
        case 4:
          return StreamType.AdobePDF; // pdf
        case 5:
          return StreamType.PlainText; // txt
        case 6:
          return StreamType.AdobePDFA;
        case 7:
          return StreamType.PlainText;
        case 8:
          return StreamType.CascadingStyleSheet;
        default:
          return StreamType.RichTextFormat; // should never happen
      }
    }
    /// <summary>
    /// AdobePDFA and CascadingStyleSheet point past the five filter entries (6, 8), and HTMLFormat
    /// gives 2, the doc entry.
    /// </summary>
    private int StreamTypeToFilterIndex(StreamType streamType)
    {
      switch (streamType)
      {
        case StreamType.AdobePDF:
          return 4;
        case StreamType.AdobePDFA:
          return 6;
        case StreamType.HTMLFormat:
          return 2;
        case StreamType.CascadingStyleSheet:
          return 8;
        case StreamType.InternalUnicodeFormat:
          return 2;
        case StreamType.PlainText:
          return 5;
        case StreamType.RichTextFormat:
          return 3;
        case StreamType.WordprocessingML:
          return 1;
        default:
          // Stream types not listed select the first filter entry, docx.
          return 1;
      }

    }
    #endregion
  }
}
