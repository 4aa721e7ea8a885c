/*
 * Member search window. Enter runs SearchMember, which looks the input up through
 * BrasalioConsole.SearchMemberInfo. It then shows either a not-found message or the member's
 * details. SearchMember is virtual, which a Castle class proxy needs in order to intercept it. The
 * attribute names SigninAop, which logs the call and the text it returns.
 */
using System.Windows.Forms;
using Autofac.Extras.DynamicProxy2;
using Common;

namespace brasalio
{
    /// <summary>
    /// 根据姓名或邮箱查询会员
    /// </summary>
    [Intercept(typeof(SigninAop))]
    public class search : Form
    {
        private TextBox txtInput = new TextBox();
        private Label lblResult = new Label();

        public search()
        {
            Name = "search";
            Text = "查询会员";
            txtInput.Dock = DockStyle.Top;
            lblResult.Dock = DockStyle.Fill;
            txtInput.KeyDown += (sender, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                    SearchMember(txtInput.Text.Trim());
            };
            Controls.Add(lblResult);
            Controls.Add(txtInput);
        }

        /// <summary>
        /// 查询并显示会员信息，返回显示的文字
        /// </summary>
        public virtual string SearchMember(string input)
        {
            member member = BrasalioConsole.SearchMemberInfo(input);
            // A result with a null or empty regcode counts as not found.
            if (string.IsNullOrEmpty(member.regcode))
                lblResult.Text = "未找到会员";
            else
                lblResult.Text = string.Format("姓名：{0}\n邮箱：{1}\n公司：{2}\n支付状态：{3}\n门票：{4}\n门票编号：{5}",
                    member.name, member.email, member.company, member.paystate, member.ticketinfo, member.regcode);
            // The shown text is returned, so the interceptor's log records exactly what was
            // displayed.
            return lblResult.Text;
        }
    }
}
