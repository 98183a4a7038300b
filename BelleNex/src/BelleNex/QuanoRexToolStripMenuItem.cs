namespace BelleNex
{
    using System.Windows.Forms;
    using System.Drawing;
    using System;

    /// <summary>
    /// A disabled menu item with its own background color.
    /// </summary>
    class QuanoRexToolStripMenuItem : ToolStripMenuItem
    {
        #region Fields
        /// <summary>
        /// backBrush stays null with the one-argument constructor, and OnPaint then skips the fill.
        /// offsetX and offsetY are not used.
        /// </summary>
        Brush backBrush;
        int offsetX = 32;
        int offsetY = 3;
        Brush textBrush = Brushes.Black;
        #endregion

        #region Constructors (2)

        /// <summary>
        /// Creates an item that is disabled
        /// </summary>
        /// <param name="text">The text of the ToolStripMenuItem.</param>
        public QuanoRexToolStripMenuItem(string text)
            : base(text)
        {
            // The item is always created disabled, and OnClick is also empty, so neither
            // constructor can yield an item that acts on a click.
            Enabled = false;
        }

        /// <summary>
        /// Creates an item that is disabled and uses the given colors.
        /// </summary>
        /// <param name="text">The text of the ToolStripMenuItem.</param>
        /// <param name="textColor">The text color.</param>
        /// <param name="backColor">The background color.</param>
        public QuanoRexToolStripMenuItem(string text, Color textColor, Color backColor)
            : base(text)
        {
            Enabled = false;
            // The brushes are created here and never disposed.
            textBrush = new SolidBrush(textColor);
            backBrush = new SolidBrush(backColor);
        }
        #endregion

        #region Methods (2)

        /// <summary>
        /// Overrides ToolStripItem.OnClick(). Effectively disables button actions on a QuanoRexToolStripMenuItem
        /// </summary>
        /// <param name="e">Not Used</param>
        protected override void OnClick(EventArgs e)
        {
        }

        /// <summary>
        /// Overrides ToolStripItem.OnPaint(). The baseclass provides some serviecs. 
        /// This worker class fills the content area with the background color when one is set.
        /// </summary>
        /// <param name="e">Calls base.OnPaint() and supplies graphics object to method
        /// </param>
        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rectangle = ContentRectangle;

            if (backBrush != null)
            {
                // The fill is painted before the base paint, so the text the base class draws
                // stays on top of it.
                e.Graphics.FillRectangle(backBrush, rectangle);
            }
            base.OnPaint(e);

            // Assigning Text to itself is meant to make the item redraw its text over the fill.
            Text = this.Text; // Force the text to be painted again
        }
        #endregion  
    }
}
