namespace brasalio.uc
{
    partial class uc_carddisplay
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox ry;
        private System.Windows.Forms.PictureBox rx;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ry = new System.Windows.Forms.PictureBox();
            this.rx = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.ry)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rx)).BeginInit();
            this.SuspendLayout();
            // 
            // ry
            // 
            this.ry.Location = new System.Drawing.Point(0, 16);
            this.ry.Name = "ry";
            this.ry.Size = new System.Drawing.Size(17, 473);
            this.ry.TabIndex = 0;
            this.ry.TabStop = false;
            this.ry.Paint += new System.Windows.Forms.PaintEventHandler(this.ry_Paint);
            // 
            // rx
            // 
            this.rx.Location = new System.Drawing.Point(16, 0);
            this.rx.Name = "rx";
            this.rx.Size = new System.Drawing.Size(381, 17);
            this.rx.TabIndex = 1;
            this.rx.TabStop = false;
            this.rx.Paint += new System.Windows.Forms.PaintEventHandler(this.rx_Paint);
            // 
            // uc_carddisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.rx);
            this.Controls.Add(this.ry);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "uc_carddisplay";
            this.Size = new System.Drawing.Size(414, 489);
            this.Load += new System.EventHandler(this.uc_carddisplay_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.uc_carddisplay_Paint);
            this.Resize += new System.EventHandler(this.uc_carddisplay_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.ry)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rx)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
