/*
 * Draws a ruler frame on a white scrollable control: two 17 px PictureBox strips along the top and
 * left edges carry labels 0, 5, 10 and so on, spaced 38 px apart. The control's own Paint event
 * adds tick marks every 10 mm. Load sets the tick spacing, and Resize stretches the strips to the
 * control's size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace brasalio.uc
{
    public partial class uc_carddisplay : UserControl
    {
        private double pixel = 0;
        /// <summary>
        /// 17 matches the thickness of the rx and ry strips, so each tick starts just past a strip
        /// and reaches 5 px into the client area.
        /// </summary>
        private int offset = 17;
        
        public uc_carddisplay()
        {
            InitializeComponent();
        }

        private void uc_carddisplay_Load(object sender, EventArgs e)
        {
            // Pixels per 10 mm. The value is 0 until Load runs, and the pixel > 0 loop guards then
            // skip drawing rather than loop forever with a zero step.
            pixel = CheckDPI.MillimetersToPixelsWidth(1)*10; 
        }

        private void uc_carddisplay_Paint(object sender, PaintEventArgs e)
        {
            DrawRule(e);
        }

        private void DrawRule(PaintEventArgs e)
        {
            DrawRuleX(e);
            DrawRuleY(e);
        }

        private void DrawRuleY(PaintEventArgs e)
        {
            // One tick every 10 mm down the left edge, below the horizontal rule.
            for (double y = offset; pixel > 0 && y < this.Height; y += pixel)
                e.Graphics.DrawLine(Pens.Black, offset, (float)y, offset + 5, (float)y);
        }

        private void DrawRuleX(PaintEventArgs e)
        {
            // One tick every 10 mm along the top edge, right of the vertical rule.
            for (double x = offset; pixel > 0 && x < this.Width; x += pixel)
                e.Graphics.DrawLine(Pens.Black, (float)x, offset, (float)x, offset + 5);
        }

        private void uc_carddisplay_Resize(object sender, EventArgs e)
        {
            // Resizes the rulers to match the control, so their Paint handlers cover the whole
            // edge.
            rx.Width = this.Width;
            ry.Height = this.Height;
        }

        private void rx_Paint(object sender, PaintEventArgs e)
        {
            int spacing=38;
            int label=0;
            int step=5;
            int index=0;
            Font fn=new Font("arial",9);
            // The label value rises by 5 while its position rises by 38 px. At the default width
            // of 414, this writes 0 through 410, with the last label at x = 3116.
            while (label < this.Width)
            {
                e.Graphics.DrawString(label.ToString(),fn,Brushes.Black,index*spacing,2);
                label = label + step;
                index = index+1;
            }
            fn.Dispose();
        }

        private void ry_Paint(object sender, PaintEventArgs e)
        {
            int spacing=38;
            int label=0;
            int step=5;
            int index=0;
            Font fn=new Font("arial",9);
            // Same labels as rx_Paint, down the vertical rule.
            while (label < this.Height)
            {
                e.Graphics.DrawString(label.ToString(),fn,Brushes.Black,2,index*spacing);
                label = label + step;
                index = index+1;
            }
            fn.Dispose();
        }
    }
}
