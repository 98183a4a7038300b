using System.Drawing;
using System.Windows.Forms;
using BelleNex;
using Xunit;

namespace Tests
{
	// The tray's own menu (TrayIcon) needs menu strips, which Mono's Windows Forms builds only with an
	// X display; a single menu item paints without one.
	public class TrayMenuTests
	{
		private class PaintedItem : QuanoRexToolStripMenuItem
		{
			public PaintedItem(string text, Color textColor, Color backColor) : base(text, textColor, backColor) { }

			public void PaintOn(Graphics graphics)
			{
				OnPaint(new PaintEventArgs(graphics, Bounds));
			}
		}

		[Fact]
		public void TwoColorItemKeepsWhatItsBasePaintDrawsAboveTheFill()
		{
			PaintedItem item = new PaintedItem("Status", Color.Black, Color.Yellow);
			Point inside = new Point(item.ContentRectangle.X + 1, item.ContentRectangle.Y + 1);
			// The base paint raises Paint; a mark drawn there stands where the base draws the text.
			item.Paint += delegate(object sender, PaintEventArgs e) { e.Graphics.FillRectangle(Brushes.Black, inside.X, inside.Y, 1, 1); };

			using (Bitmap bitmap = new Bitmap(item.Bounds.Width, item.Bounds.Height))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				item.PaintOn(graphics);
				Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(inside.X, inside.Y).ToArgb());
				Assert.Equal(Color.Yellow.ToArgb(), bitmap.GetPixel(inside.X + 2, inside.Y + 2).ToArgb());
			}
		}
	}
}
