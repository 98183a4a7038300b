// Stand-in for the types of TX Text Control's core namespace TXTextControl (a commercial library no registry serves):
// only the enums, settings, links, targets and collections the project calls, working on WPF's own FlowDocument.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace TXTextControl
{
	public enum StreamType { All, RichTextFormat, PlainText, HTMLFormat, CascadingStyleSheet, WordprocessingML, InternalUnicodeFormat, AdobePDF, AdobePDFA }

	public enum CssSaveMode { None, Inline, OverwriteCssFile, CreateCssFile }

	[Flags]
	public enum ApplicationFieldFormat { None = 0, MSWord = 1, HighEdit = 2, MSWordTXFormFields = 4 }

	/// <summary>The clipboard formats the stand-in can paste.</summary>
	public enum ClipboardFormat { RichTextFormat, PlainText, Image }

	public class LoadSettings
	{
		/// <summary>Kept only: WPF's RTF reader turns HYPERLINK fields into links and drops other fields.</summary>
		public ApplicationFieldFormat ApplicationFieldFormat { get; set; }
		public string LoadedFile { get; internal set; }
	}

	/// <summary>A bookmark of a loaded RTF file; IDs count from 1.</summary>
	public class DocumentTarget
	{
		internal DocumentTarget(string targetName, int id) { TargetName = targetName; ID = id; }
		public string TargetName { get; private set; }
		public int ID { get; private set; }
	}

	/// <summary>A link held by a WPF Hyperlink element of the document (Element is null until the link is added).</summary>
	public abstract class LinkBase
	{
		private string text;
		internal Hyperlink Element;
		protected LinkBase(string text) { this.text = text; }

		public string Text
		{
			get { return Element == null ? text : new TextRange(Element.ContentStart, Element.ContentEnd).Text; }
			set { text = value; if (Element != null) { Element.Inlines.Clear(); Element.Inlines.Add(new Run(value)); } }
		}

		internal static Uri ToUri(string target)
		{
			Uri uri;
			Uri.TryCreate(target ?? "", UriKind.RelativeOrAbsolute, out uri);
			return uri;
		}

		internal static Hyperlink LinkAt(TextPointer position)
		{
			System.Windows.DependencyObject o = position.Parent;
			while (o != null && !(o is Hyperlink))
				o = (o as TextElement)?.Parent;
			return o as Hyperlink;
		}

		/// <summary>Inserts the link at the caret, after the link the caret is in (links don't nest).</summary>
		internal bool Insert(RichTextBox box, Uri uri)
		{
			TextPointer position = box.Selection.Start;
			Hyperlink at = LinkAt(position);
			Element = new Hyperlink(new Run(text), at != null ? at.ElementEnd : position) { NavigateUri = uri };
			return true;
		}
	}

	public class HypertextLink : LinkBase
	{
		private string target;
		public HypertextLink(string text, string target) : base(text) { this.target = target; }

		public string Target
		{
			get { return Element == null ? target : Element.NavigateUri?.OriginalString; }
			set { target = value; if (Element != null) Element.NavigateUri = ToUri(value); }
		}
	}

	/// <summary>A link to a target in this document, written as a Hyperlink to "#TargetName".</summary>
	public class DocumentLink : LinkBase
	{
		private DocumentTarget target;
		public DocumentLink(string text, DocumentTarget target) : base(text) { this.target = target; }

		/// <summary>Setting null leaves the link pointing where it did.</summary>
		public DocumentTarget DocumentTarget
		{
			get { return target; }
			set { target = value; if (Element != null && value != null) Element.NavigateUri = ToUri("#" + value.TargetName); }
		}
	}

	public class DocumentTargetCollection : Collection<DocumentTarget>
	{
		public DocumentTarget GetItem(int id) { return this.FirstOrDefault(t => t.ID == id); }
	}

	public class HypertextLinkCollection
	{
		private readonly RichTextBox box;
		internal HypertextLinkCollection(RichTextBox box) { this.box = box; }

		public bool Add(HypertextLink link) { return link.Insert(box, LinkBase.ToUri(link.Target)); }

		/// <summary>The link at the caret, or null.</summary>
		public HypertextLink GetItem()
		{
			Hyperlink h = LinkBase.LinkAt(box.Selection.Start);
			if (h == null || (h.NavigateUri != null && h.NavigateUri.OriginalString.StartsWith("#")))
				return null;
			return new HypertextLink(null, null) { Element = h };
		}
	}

	public class DocumentLinkCollection
	{
		private readonly RichTextBox box;
		private readonly DocumentTargetCollection targets;
		internal DocumentLinkCollection(RichTextBox box, DocumentTargetCollection targets) { this.box = box; this.targets = targets; }

		/// <summary>Inserts nothing and returns false when the link has no target.</summary>
		public bool Add(DocumentLink link)
		{
			return link.DocumentTarget != null && link.Insert(box, LinkBase.ToUri("#" + link.DocumentTarget.TargetName));
		}

		/// <summary>The link to a document target at the caret, or null.</summary>
		public DocumentLink GetItem()
		{
			Hyperlink h = LinkBase.LinkAt(box.Selection.Start);
			if (h == null || h.NavigateUri == null || !h.NavigateUri.OriginalString.StartsWith("#"))
				return null;
			string name = h.NavigateUri.OriginalString.Substring(1);
			return new DocumentLink(null, targets.FirstOrDefault(t => t.TargetName == name) ?? new DocumentTarget(name, 0)) { Element = h };
		}
	}

	public class TableCollection
	{
		private readonly RichTextBox box;
		internal TableCollection(RichTextBox box) { this.box = box; }

		/// <summary>Inserts an empty bordered table after the paragraph at the caret.</summary>
		public bool Add(int rows, int columns)
		{
			Table table = new Table() { CellSpacing = 0 };
			TableRowGroup group = new TableRowGroup();
			table.RowGroups.Add(group);
			for (int c = 0; c < columns; c++)
				table.Columns.Add(new TableColumn());
			for (int r = 0; r < rows; r++)
			{
				TableRow row = new TableRow();
				for (int c = 0; c < columns; c++)
					row.Cells.Add(new TableCell(new Paragraph()) { BorderBrush = Brushes.Black, BorderThickness = new System.Windows.Thickness(0.5) });
				group.Rows.Add(row);
			}
			Paragraph paragraph = box.CaretPosition.Paragraph;
			if (paragraph != null)
				paragraph.SiblingBlocks.InsertAfter(paragraph, table);
			else
				box.Document.Blocks.Add(table);
			return true;
		}
	}
}
