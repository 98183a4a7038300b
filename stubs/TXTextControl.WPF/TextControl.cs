// Stand-in for TX Text Control's WPF TextControl (a commercial library no registry serves): a WPF RichTextBox
// that reads and writes RTF and plain text only; Word, PDF, HTML and CSS fail with a NotSupportedException.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Win32;

namespace TXTextControl.WPF
{
	public class TextControl : System.Windows.Controls.RichTextBox
	{
		public TextControl()
		{
			DocumentTargets = new DocumentTargetCollection();
			Tables = new TableCollection(this);
			HypertextLinks = new HypertextLinkCollection(this);
			DocumentLinks = new DocumentLinkCollection(this, DocumentTargets);
		}

		public TableCollection Tables { get; private set; }
		public DocumentTargetCollection DocumentTargets { get; private set; }
		public HypertextLinkCollection HypertextLinks { get; private set; }
		public DocumentLinkCollection DocumentLinks { get; private set; }

		private static string DataFormatOf(StreamType streamType)
		{
			if (streamType == StreamType.RichTextFormat)
				return DataFormats.Rtf;
			if (streamType == StreamType.PlainText)
				return DataFormats.Text;
			throw new NotSupportedException("This editor reads and writes only Rich Text Format (*.rtf) and plain text (*.txt); " + streamType + " is not supported.");
		}

		/// <summary>Replaces the document with the file; the bookmarks of an RTF file become the DocumentTargets.</summary>
		public void Load(string path, StreamType streamType)
		{
			string format = DataFormatOf(streamType);
			using (FileStream stream = File.OpenRead(path))
				new TextRange(Document.ContentStart, Document.ContentEnd).Load(stream, format);
			DocumentTargets.Clear();
			if (streamType == StreamType.RichTextFormat)
				foreach (Match m in Regex.Matches(File.ReadAllText(path), @"\\bkmkstart\s+([^}]*)}"))
					DocumentTargets.Add(new DocumentTarget(m.Groups[1].Value.Trim(), DocumentTargets.Count + 1));
		}

		/// <summary>Shows an open-file dialog and loads the chosen file; a file it can't read gives a message box.</summary>
		public void Load(StreamType streamType, LoadSettings settings)
		{
			OpenFileDialog dialog = new OpenFileDialog() { Filter = "Rich Text Format (*.rtf)|*.rtf|Plain Text (*.txt)|*.txt" };
			if (dialog.ShowDialog() != true)
				return;
			try
			{
				Load(dialog.FileName, Path.GetExtension(dialog.FileName).ToLower() == ".txt" ? StreamType.PlainText : StreamType.RichTextFormat);
				settings.LoadedFile = dialog.FileName;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		public void Save(string path, StreamType streamType)
		{
			string format = DataFormatOf(streamType);
			using (FileStream stream = File.Create(path))
				new TextRange(Document.ContentStart, Document.ContentEnd).Save(stream, format);
		}

		/// <summary>The formats on the clipboard that Paste can insert.</summary>
		public ClipboardFormat[] GetClipboardFormats()
		{
			List<ClipboardFormat> formats = new List<ClipboardFormat>();
			if (Clipboard.ContainsData(DataFormats.Rtf))
				formats.Add(ClipboardFormat.RichTextFormat);
			if (Clipboard.ContainsText())
				formats.Add(ClipboardFormat.PlainText);
			if (Clipboard.ContainsImage())
				formats.Add(ClipboardFormat.Image);
			return formats.ToArray();
		}

		/// <summary>Replaces the selection with the clipboard's content in the given format.</summary>
		public void Paste(ClipboardFormat clipboardFormat)
		{
			if (clipboardFormat == ClipboardFormat.PlainText)
				Selection.Text = Clipboard.GetText();
			else if (clipboardFormat == ClipboardFormat.Image)
				new InlineUIContainer(new System.Windows.Controls.Image() { Source = Clipboard.GetImage() }, Selection.Start);
			else
				using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes((string)Clipboard.GetData(DataFormats.Rtf))))
					Selection.Load(stream, DataFormats.Rtf);
		}
	}
}
