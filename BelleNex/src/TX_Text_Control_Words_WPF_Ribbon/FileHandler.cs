using TXTextControl;

namespace TX_Text_Control_Words_WPF_Ribbon
{
    /// <summary>
    /// The editor's file state: the current file and the stylesheet options HTMLOptions sets for
    /// saving HTML.
    /// </summary>
    public class FileHandler
    {
        public string FileName { get; set; }
        public string CSSFileName { get; set; }
        public CssSaveMode CSSSaveMode { get; set; }
    }
}
