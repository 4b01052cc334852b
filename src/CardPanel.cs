/*
 * A rounded panel in ModernUi.Card that groups controls, with an optional title drawn at its top.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorsaZa
{
    public class CardPanel : Panel
    {
        public string Title { get; set; }

        public CardPanel()
        {
            BackColor = ModernUi.Card;
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Region = ModernUi.RoundRegion(new Rectangle(0, 0, Width, Height), 12);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (string.IsNullOrEmpty(Title))
                return;
            using (Font bold = new Font(Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, Title, bold, new Point(20, 14), ModernUi.Sub);
        }
    }
}
