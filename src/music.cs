/*
 * This window shows BrasalioConsole.currentMusicNo and sends a typed number through request.play
 * on Enter. While open, it registers itself as BrasalioConsole.music_form. Other threads can then
 * call UpdateMusicNo, which re-posts itself to the UI thread. Closing the window clears that
 * reference.
 */
using System.Drawing;
using System.Windows.Forms;
using brasalio.message;

namespace brasalio
{
    /// <summary>
    /// 音乐编号窗口：显示收到的编号，输入编号后回车发送给所有客户端
    /// </summary>
    public class music : Form
    {
        private Label lblMusicNo = new Label();
        private TextBox txtMusicNo = new TextBox();

        public music()
        {
            Name = "music";
            Text = "音乐";
            lblMusicNo.Dock = DockStyle.Fill;
            lblMusicNo.Font = new Font("arial", 36);
            lblMusicNo.TextAlign = ContentAlignment.MiddleCenter;
            txtMusicNo.Dock = DockStyle.Bottom;
            txtMusicNo.KeyDown += (sender, e) =>
            {
                // Blank input is not sent. The box is not cleared, so pressing Enter again resends
                // the same number.
                if (e.KeyCode == Keys.Enter && txtMusicNo.Text.Trim() != "")
                    request.play(txtMusicNo.Text.Trim());
            };
            Controls.Add(lblMusicNo);
            Controls.Add(txtMusicNo);
            Load += (sender, e) =>
            {
                // Registration happens on Load, after the window handle exists, so callers reach a
                // form on which BeginInvoke can run.
                BrasalioConsole.music_form = this;
                UpdateMusicNo();
            };
            FormClosed += (sender, e) => BrasalioConsole.music_form = null;
        }

        public void UpdateMusicNo()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateMusicNo));
                return;
            }
            lblMusicNo.Text = BrasalioConsole.currentMusicNo;
        }
    }
}
