/*
 * Looks up a member row by ticket number and stores it in the shared static currentMember. print
 * relies on that field having just been set, then prints the name, company and ticket number on
 * the default printer. Any exception during the lookup or printing is logged through
 * utils.WriteLog instead of thrown.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using brasalio.model;

namespace brasalio.common
{
    public class PrintHelper
    {
        /// <summary>
        /// 当前用户，未找到时为null
        /// </summary>
        public static EventMember currentMember = null;

        /// <summary>
        /// 根据门票编号读取当前用户
        /// </summary>
        public static void SetCurrentMember(string ticket_no)
        {
            // The field is reset first, so a lookup that finds nothing leaves null rather than the
            // previous member.
            currentMember = null;
            DataSet ds = DataAccess.GetDataSet("select * from eventmember where regcode = @p0", ticket_no);
            // If several rows share a regcode, only the first is used, and only regcode, name,
            // company and mobile are copied.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow dr = ds.Tables[0].Rows[0];
                currentMember = new EventMember();
                currentMember.regcode = dr["regcode"].ToString();
                currentMember.name = dr["name"].ToString();
                currentMember.company = dr["company"].ToString();
                currentMember.mobile = dr["mobile"].ToString();
            }
        }

        /// <summary>
        /// 在默认打印机上打印用户的卡片
        /// </summary>
        public void print(string regcode)
        {
            try
            {
                SetCurrentMember(regcode);
                if (currentMember == null)
                    return;
                // Captured in a local so the page handler does not read the shared static field.
                EventMember member = currentMember;
                PrintDocument doc = new PrintDocument();
                doc.PrintPage += (sender, e) =>
                {
                    using (Font font = new Font("arial", 14))
                    {
                        // Three lines are drawn at y = 20, 50 and 80, all at x = 20.
                        e.Graphics.DrawString(member.name, font, Brushes.Black, 20, 20);
                        e.Graphics.DrawString(member.company, font, Brushes.Black, 20, 50);
                        e.Graphics.DrawString(member.regcode, font, Brushes.Black, 20, 80);
                    }
                };
                doc.Print();
            }
            catch (Exception ex)
            {
                utils.WriteLog(ex.ToString(), "");
            }
        }
    }
}
