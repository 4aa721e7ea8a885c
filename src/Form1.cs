/*
 * This is the sign-in window for the configured venue. A ticket number followed by Enter runs
 * Signin, which checks the ticket through BrasalioConsole and records the sign-in locally. Signin
 * then passes the sign-in on, refreshes the venue count and the status line, and signals the gate.
 * The menu opens the member search, music and client windows and exports sign-in data to CSV.
 * UpdateSigninCount and UpdateFormStatus re-post themselves to the UI thread, so other threads may
 * call them.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Autofac;
using brasalio.common;
using brasalio.message;

namespace brasalio
{
    /// <summary>
    /// 签到窗口
    /// </summary>
    public class Form1 : Form
    {
        private Label lblCount = new Label();
        private TextBox txtTicket = new TextBox();
        private Label lblName = new Label();
        private Label lblStatus = new Label();

        public Form1()
        {
            Name = "Form1";
            Text = "签到 - " + BrasalioConsole.venue;
            ClientSize = new Size(480, 260);

            MenuStrip menu = new MenuStrip();
            // Unlike the other windows, search is resolved from the Autofac container rather than
            // passed as a type.
            menu.Items.Add("查询会员", null, (sender, e) => BrasalioConsole.ShowForm(BrasalioConsole.container.Resolve<search>(), "", true, false));
            menu.Items.Add("音乐", null, (sender, e) => BrasalioConsole.ShowForm(typeof(music)));
            menu.Items.Add("客户端", null, (sender, e) => BrasalioConsole.ShowForm(typeof(clientmanager)));
            menu.Items.Add("导出签到数据", null, (sender, e) => UpdateFormStatus("已导出：" + BrasalioConsole.ExportCsvData()));

            lblCount.SetBounds(20, 40, 440, 30);
            lblCount.Font = new Font("arial", 16);
            txtTicket.SetBounds(20, 80, 440, 30);
            txtTicket.Font = new Font("arial", 16);
            txtTicket.KeyDown += (sender, e) =>
            {
                // Only Enter submits. The box is cleared after every attempt, accepted or
                // rejected, ready for the next scan.
                if (e.KeyCode != Keys.Enter)
                    return;
                Signin(txtTicket.Text.Trim());
                txtTicket.Clear();
            };
            lblName.SetBounds(20, 130, 440, 40);
            lblName.Font = new Font("arial", 20, FontStyle.Bold);
            lblStatus.SetBounds(20, 180, 440, 60);
            lblStatus.Name = "lblStatus";
            Controls.AddRange(new Control[] { lblCount, txtTicket, lblName, lblStatus, menu });
            MainMenuStrip = menu;
            UpdateSigninCount();
        }

        /// <summary>
        /// 在本会场签到门票
        /// </summary>
        public void Signin(string ticket_no)
        {
            // A null or empty ticket number is ignored and leaves all labels as they were.
            if (string.IsNullOrEmpty(ticket_no))
                return;
            string venue = BrasalioConsole.venue;
            string error = null;
            // The checks run in order and stop at the first failure: unknown ticket, reported
            // lost, venue not allowed, already signed in here. A lost ticket that was also signed
            // in before therefore reports only the loss.
            if (!BrasalioConsole.CheckUserExist(ticket_no))
                error = "门票不存在";
            else if (BrasalioConsole.ReportLoss(ticket_no))
                error = "门票已挂失";
            else if (!BrasalioConsole.CheckScenes(ticket_no))
                error = "门票无权进入" + venue;
            else if (BrasalioConsole.CheckSigninExist(ticket_no, venue))
                error = "门票已在" + venue + "签到";
            // The name is cleared on both paths, so a rejected scan never shows the previous
            // attendee's name.
            lblName.Text = "";
            if (error != null)
            {
                UpdateFormStatus(ticket_no + "：" + error);
                // A rejection sends "invalidateCard" to the gate, where a success sends "open".
                SendGate("invalidateCard");
                return;
            }

            string machine_name = BrasalioConsole.GetMachineName();
            string signin_date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The sign-in is recorded before the count is refreshed two lines below.
            BrasalioConsole.AddSigninState(machine_name, ticket_no, venue, signin_date);
            // The record passes the fields in the order machine, ticket, venue, date, joined with
            // '|'.
            request.signin(string.Join("|", machine_name, ticket_no, venue, signin_date));
            UpdateSigninCount();
            lblName.Text = BrasalioConsole.GetUserNameOrEmail(ticket_no);
            UpdateFormStatus(ticket_no + "：签到成功");
            SendGate("open");

            // This sets the ticket on sms and clears any member left from an earlier scan before
            // sending.
            sms.ticket_no = ticket_no;
            sms.currentMember = null;
            BrasalioConsole.logger.Info("短信发送结果：{0}", sms.send());
        }

        private void SendGate(string command)
        {
            // Gate commands go out only when access control is enabled in the configuration;
            // otherwise they are dropped.
            if (BrasalioConsole.enable_accessControl)
                BrasalioConsole.serialPort.SendMsgAsyn(command);
        }

        /// <summary>
        /// 显示本会场的签到人数
        /// </summary>
        public void UpdateSigninCount()
        {
            // A call from a non-UI thread is queued on the UI thread with BeginInvoke and returns
            // at once, so the query runs on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateSigninCount));
                return;
            }
            DataSet ds = DataAccess.GetDataSet("select count(*) from signin where venue_name = @p0", BrasalioConsole.venue);
            // count(*) returns exactly one row, so Rows[0][0] exists and reads 0 when the venue
            // has no sign-ins.
            lblCount.Text = "已签到：" + ds.Tables[0].Rows[0][0];
        }

        public void UpdateFormStatus(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(UpdateFormStatus), text);
                return;
            }
            lblStatus.Text = text;
        }
    }
}
