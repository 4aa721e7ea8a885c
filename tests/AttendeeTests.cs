/*
 * Exercises BrasalioConsole's ticket checks against the fixture that Kiosk.Reset restores before
 * each test. Member1 exists, is not reported lost and is paid with a VIP ticket. Member2 is
 * reported lost, unpaid, and accepted at 分会场 but not at the default venue. Unknown numbers give
 * false, an empty string, or a result without a regcode.
 */
using brasalio;
using Xunit;

namespace tests
{
    public class AttendeeTests
    {
        public AttendeeTests()
        {
            // xUnit creates a new instance for every test, so this reset runs before each one.
            Kiosk.Reset();
        }

        [Fact]
        public void ChecksReadTheMemberAndItsSignins()
        {
            Assert.True(BrasalioConsole.CheckUserExist(Kiosk.Member1));
            Assert.False(BrasalioConsole.CheckUserExist("9999-9999-9999"));
            Assert.False(BrasalioConsole.ReportLoss(Kiosk.Member1));
            Assert.True(BrasalioConsole.ReportLoss(Kiosk.Member2));

            // Sign-ins are kept per venue: after signing in at one venue, the same ticket is still
            // free at another.
            Assert.False(BrasalioConsole.CheckSigninExist(Kiosk.Member1, "总签到"));
            BrasalioConsole.AddSigninState("M1", Kiosk.Member1, "总签到", "2026-12-14 09:00:00");
            Assert.True(BrasalioConsole.CheckSigninExist(Kiosk.Member1, "总签到"));
            Assert.False(BrasalioConsole.CheckSigninExist(Kiosk.Member1, "分会场"));

            // Leave is false right after a sign-in and true once the signin row's status is 3.
            Assert.False(BrasalioConsole.Leave(Kiosk.Member1));
            DataAccess.Exec("update signin set status = 3");
            Assert.True(BrasalioConsole.Leave(Kiosk.Member1));

            string ticket;
            // The pay state comes back as the raw text "1" here, while GetMemberInfo turns it into
            // a label; an unknown ticket gives an empty string.
            Assert.Equal("1", BrasalioConsole.GetPayStateAndTicket(Kiosk.Member1, out ticket));
            Assert.Equal("VIP", ticket);
            Assert.Equal("", BrasalioConsole.GetPayStateAndTicket("9999-9999-9999", out ticket));
        }

        [Fact]
        public void ScenesLimitTheVenues()
        {
            Assert.True(BrasalioConsole.CheckScenes(Kiosk.Member1));
            Assert.False(BrasalioConsole.CheckScenes(Kiosk.Member2));
            // Changing the static venue changes which scenes CheckScenes accepts.
            BrasalioConsole.venue = "分会场";
            Assert.True(BrasalioConsole.CheckScenes(Kiosk.Member2));
            Assert.False(BrasalioConsole.CheckScenes("9999-9999-9999"));
        }

        [Fact]
        public void NameFallsBackToEmail()
        {
            // The name is preferred; Member2 has none, so its email comes back instead.
            Assert.Equal("张三", BrasalioConsole.GetUserNameOrEmail(Kiosk.Member1));
            Assert.Equal("ls@example.com", BrasalioConsole.GetUserNameOrEmail(Kiosk.Member2));
            Assert.Equal("", BrasalioConsole.GetUserNameOrEmail("9999-9999-9999"));
        }

        [Fact]
        public void MemberInfoJoinsTheTicketTitle()
        {
            var member = BrasalioConsole.GetMemberInfo(Kiosk.Member1);
            Assert.Equal("张三", member.name);
            Assert.Equal("已支付", member.paystate);
            Assert.Equal("VIP票", member.ticketinfo);
            Assert.False(member.reportLoss);
            var lost = BrasalioConsole.GetMemberInfo(Kiosk.Member2);
            Assert.Equal("未支付", lost.paystate);
            Assert.True(lost.reportLoss);
            // An unknown ticket still yields an object, with a null regcode.
            Assert.Null(BrasalioConsole.GetMemberInfo("9999-9999-9999").regcode);
        }
    }
}
