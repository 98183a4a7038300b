// Stand-in for TX Text Control's WPF TextControl (a commercial library no registry serves).
namespace TXTextControl.WPF
{
	public class TextControl : System.Windows.Controls.RichTextBox
	{
	}
}
