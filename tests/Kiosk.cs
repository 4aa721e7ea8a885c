using brasalio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// The test database with two members, and the sign-in window that the handlers report to.
    /// </summary>
    static class Kiosk
    {
        public const string Member1 = "1000-0000-0001";
        public const string Member2 = "1000-0000-0002";

        public static Form1 Form
        {
            get
            {
                if (BrasalioConsole.signin_form == null)
                    BrasalioConsole.signin_form = new Form1();
                return BrasalioConsole.signin_form;
            }
        }

        public static void Reset()
        {
            BrasalioConsole.venue = "总签到";
            BrasalioConsole.eventId = 1;
            DataAccess.Exec(@"delete from signin; delete from eventmember; delete from memberTicket;
insert into eventmember(id, eventid, regcode, name, email, mobile, company, scenes, reportLoss, paystate, ticketinfo)
values (1, 1, '1000-0000-0001', '张三', 'zs@example.com', '13800000001', '甲公司', '', 0, 1, 'VIP'),
       (2, 1, '1000-0000-0002', '', 'ls@example.com', '13800000002', '乙公司', '分会场', 1, 0, '');
insert into memberTicket(memberid, title) values (1, 'VIP票');");
        }

        public static long Count(string sql)
        {
            return (long)DataAccess.GetDataSet(sql).Tables[0].Rows[0][0];
        }
    }
}
