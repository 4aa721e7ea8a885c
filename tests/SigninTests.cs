/*
 * Drives Form1.Signin on the shared form with ticket codes. The tests check signin rows, the
 * lblStatus text and the lines the gateway writes to Kiosk.SmsFile. The constructor resets the two
 * members and turns off access control before each test.
 */
using System.IO;
using brasalio;
using Xunit;

namespace tests
{
    public class SigninTests
    {
        public SigninTests()
        {
            Kiosk.Reset();
            BrasalioConsole.enable_accessControl = false;
        }

        private static string Status()
        {
            return Kiosk.Form.Controls.Find("lblStatus", true)[0].Text;
        }

        [Fact]
        public void TicketSignsInOnceWithAGreeting()
        {
            Kiosk.Form.Signin(Kiosk.Member1);
            Assert.Equal(1, Kiosk.Count("select count(*) from signin where ticket_no = '1000-0000-0001' and venue_name = '总签到'"));
            Assert.Contains("签到成功", Status());
            // The file must hold exactly this one line: the first signin sends one greeting to
            // member 1's mobile, with name and company.
            Assert.Equal(new[] { "kiosk\t4cb9c8a8048fd02294477fcb1a41191a\t13800000001\t张三（甲公司），欢迎您参加本次活动！" },
                File.ReadAllLines(Kiosk.SmsFile));

            // A second signin for the same ticket at the same venue is refused, and no row is
            // added.
            Kiosk.Form.Signin(Kiosk.Member1);
            Assert.Equal(1, Kiosk.Count("select count(*) from signin"));
            Assert.Contains("已在总签到签到", Status());
        }

        [Fact]
        public void RefusedTicketsStoreNothing()
        {
            Kiosk.Form.Signin("");
            // Empty and unknown codes both end in the same refusal and store nothing.
            Kiosk.Form.Signin("9999-9999-9999");
            Assert.Contains("门票不存在", Status());
            Kiosk.Form.Signin(Kiosk.Member2);
            Assert.Contains("门票已挂失", Status());
            DataAccess.Exec("update eventmember set reportLoss = 0");
            // Once the loss flag is cleared, member 2 is still refused, because its scenes do not
            // include the current venue.
            Kiosk.Form.Signin(Kiosk.Member2);
            Assert.Contains("门票无权进入总签到", Status());
            Assert.Equal(0, Kiosk.Count("select count(*) from signin"));
        }

        [Fact]
        public void GateKeepsItsSettingsWhenItsPortFailsToOpen()
        {
            // The port name cannot be opened, so OpenPort returns false. The line ending and RTS
            // settings must be in place on the port anyway.
            SerialPortClass gate = new SerialPortClass("/dev/ttyNoGate", "9600", null);
            string message;
            Assert.False(gate.OpenPort(out message));
            Assert.Equal("\r\n", gate.CommPort.NewLine);
            Assert.True(gate.CommPort.RtsEnable);
        }
    }
}
