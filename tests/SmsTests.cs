using System.IO;
using brasalio;
using brasalio.common;
using Xunit;

namespace tests
{
    /// <summary>
    /// A greeting that reaches the gateway is tested in SigninTests; here, the sends that stop before it.
    /// </summary>
    public class SmsTests
    {
        [Fact]
        public void NoGreetingWithoutGatewayOrMember()
        {
            Kiosk.Reset();
            int sent = File.ReadAllLines(Kiosk.SmsFile).Length;
            sms.ticket_no = Kiosk.Member1;
            sms.currentMember = null;
            DataAccess.hostname = "other.example";
            Assert.Equal("failed", sms.send());
            DataAccess.hostname = "smsgateway.example";
            Assert.Equal(sent, File.ReadAllLines(Kiosk.SmsFile).Length);

            sms.ticket_no = "9999-9999-9999";
            sms.currentMember = null;
            Assert.Equal("", sms.send());
        }
    }
}
