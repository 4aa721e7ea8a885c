using System;
using System.Drawing;
using System.Windows.Forms;

namespace brasalio.uc
{
    public partial class uc_carddisplay : UserControl
    {
        private double pixel = 0;
        private int offset = 17;
        
        public uc_carddisplay()
        {
            InitializeComponent();
        }

        private void uc_carddisplay_Load(object sender, EventArgs e)
        {
            // Holds the pixel count for 10 mm across, measured once when the control loads.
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
            
        }

        private void DrawRuleX(PaintEventArgs e)
        {
            
        }

        private void uc_carddisplay_Resize(object sender, EventArgs e)
        {
            // Stretches both rulers to the full control size on every resize.
            rx.Width = this.Width;
            ry.Height = this.Height;
        }

        private void rx_Paint(object sender, PaintEventArgs e)
        {
            int pixsel=38;
            int curr=0;
            int addc=5;
            int curs=0;
            Font fn=new Font("arial",9);
            // Labels read 0, 5, 10 and so on, one every 38 pixels; the loop bound compares the
            // label value, not its x position, to the control width, so a 414-wide control draws
            // 83 labels.
            while (curr < this.Width)
            {
                e.Graphics.DrawString(curr.ToString(),fn,new SolidBrush(Color.Black),curs*pixsel,2);
                curr = curr + addc;
                curs = curs+1;
            }
        }

        private void ry_Paint(object sender, PaintEventArgs e)
        {

        }
    }
}
