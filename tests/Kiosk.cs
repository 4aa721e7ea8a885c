using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using brasalio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// The test database with two members, the sign-in window that the handlers report to, and the
    /// SMS gateway stand-in, set as the proxy before any greeting is sent.
    /// In Mono's test host (a second AppDomain), System.Web's first HtmlEncode swaps the configuration
    /// system and appSettings read empty after it: only SigninTests sends a greeting.
    /// </summary>
    static class Kiosk
    {
        public const string Member1 = "1000-0000-0001";
        public const string Member2 = "1000-0000-0002";
        public static readonly string SmsFile = Path.GetTempFileName();

        static Kiosk()
        {
            new SmsGateway(18025, SmsFile);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:18025");
        }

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

        public static void WaitFor(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(50);
            Assert.True(done());
        }

        public static long Count(string sql)
        {
            return (long)DataAccess.GetDataSet(sql).Tables[0].Rows[0][0];
        }
    }
}
