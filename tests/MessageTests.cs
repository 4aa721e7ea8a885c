/*
 * Runs the kiosk's UDP listener on a background thread for the whole test class and sends it
 * messages over loopback, then checks the database, the status label or TCP connections that the
 * handlers make. The fixture starts the listener before any test and stops it with a status
 * "finish" on disposal, so all tests share one thread and the static form. Each test resets the
 * database in its constructor. Tests then call Flush, which sends a unique marker as a status
 * message and waits until lblStatus shows it. Because messages are handled in order, this proves
 * that every message sent before the marker is done.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using brasalio;
using Xunit;

namespace tests
{
    /// <summary>
    /// The kiosk's UDP listener, as the start runs it, ended by data "finish".
    /// </summary>
    public class ListenerFixture : IDisposable
    {
        private readonly Thread thread;

        public ListenerFixture()
        {
            Form1 form = Kiosk.Form;
            thread = new Thread(() => BrasalioConsole.ReceiveBroadcast(form));
            thread.IsBackground = true;
            thread.Start();
            // UDP has no retry, so datagrams sent before the socket is bound would be lost. The
            // fixture therefore blocks until port 9050 appears among the active UDP listeners,
            // which WaitFor checks every 50 ms for up to 5 s.
            Kiosk.WaitFor(() => IPGlobalProperties.GetIPGlobalProperties().GetActiveUdpListeners().Any(e => e.Port == 9050));
        }

        public void Dispose()
        {
            // A status message whose data is "finish" ends the receive loop. The Join then fails
            // the fixture if the thread is still running after 5 s.
            BrasalioConsole.SendUDPMessage("status", "*", "finish", "127.0.0.1");
            Assert.True(thread.Join(5000));
        }
    }

    public class MessageTests : IClassFixture<ListenerFixture>
    {
        public MessageTests()
        {
            Kiosk.Reset();
        }

        private static void Send(string type, string data)
        {
            // The receiver "*" addresses every kiosk. The datagram goes to loopback, so it reaches
            // the fixture's listener.
            BrasalioConsole.SendUDPMessage(type, "*", data, "127.0.0.1");
        }

        /// <summary>
        /// Messages are handled in order: once a marker reaches the status, all before it are done.
        /// </summary>
        private static void Flush()
        {
            string marker = Guid.NewGuid().ToString();
            Send("status", marker);
            // Find with true also searches nested controls, and [0] expects the label to exist on
            // the form.
            Kiosk.WaitFor(() => Kiosk.Form.Controls.Find("lblStatus", true)[0].Text == marker);
        }

        private static string Receive(TcpListener listener)
        {
            Kiosk.WaitFor(listener.Pending);
            using (TcpClient client = listener.AcceptTcpClient())
            {
                // Stopping the listener after one client frees port 2000 for the next test or for
                // StartTcpListener. ReadToEnd returns only once the sender closes its side.
                listener.Stop();
                return new StreamReader(client.GetStream()).ReadToEnd();
            }
        }

        [Fact]
        public void SigninIsStoredOnce()
        {
            // The data is machine|ticket|venue|time. The stored row keeps the sending machine's
            // name, not this kiosk's.
            Send("signin", "OTHER|" + Kiosk.Member1 + "|总签到|2026-12-14 09:00:00");
            Flush();
            Assert.Equal(1, Kiosk.Count("select count(*) from signin where machine_name = 'OTHER' and ticket_no = '1000-0000-0001'"));
        }

        [Fact]
        public void OwnMessagesAreSkipped()
        {
            // The datagram is built by hand in the wire format, with sender set to this machine's
            // processor id. The listener must take it as its own broadcast and store nothing.
            byte[] message = Encoding.UTF8.GetBytes("sender:" + BrasalioConsole.GetProcessorId()
                + "\nreceiver:*\ntype:signin\ndata:OTHER|" + Kiosk.Member1 + "|总签到|2026-12-14 09:00:00");
            using (UdpClient udp = new UdpClient())
                udp.Send(message, message.Length, "127.0.0.1", 9050);
            Flush();
            Assert.Equal(0, Kiosk.Count("select count(*) from signin"));
        }

        [Fact]
        public void ShortPacketLeavesTheListenerRunning()
        {
            using (UdpClient udp = new UdpClient())
                udp.Send(new byte[] { 0x68, 0x69 }, 2, "127.0.0.1", 9050);
            Flush();
        }

        [Fact]
        public void AddUserInsertsOnce()
        {
            string sql = "insert into eventmember(id, eventid, regcode, name) values (3, 1, '1000-0000-0003', '王五')";
            Send("adduser", sql);
            // The second insert differs only in its id, so a regcode that is already present must
            // not be inserted again.
            Send("adduser", sql.Replace("(3,", "(4,"));
            Flush();
            Assert.Equal(1, Kiosk.Count("select count(*) from eventmember where regcode = '1000-0000-0003'"));
        }

        [Fact]
        public void UpdateUserUpdatesAndInsertsMissing()
        {
            Send("updateuser", "update eventmember set name = '张三丰' where regcode = '1000-0000-0001'");
            Send("updateuser", "insert into eventmember(id, eventid, regcode, name) values (3, 1, '1000-0000-0003', '王五')");
            // The third statement repeats member 1's regcode under a new id. The count of 1 and
            // the unchanged new name show it was skipped, while the first two statements were
            // applied.
            Send("updateuser", "insert into eventmember(id, eventid, regcode, name) values (4, 1, '1000-0000-0001', '重复')");
            Flush();
            Assert.Equal("张三丰", BrasalioConsole.GetUserNameOrEmail(Kiosk.Member1));
            Assert.Equal(1, Kiosk.Count("select count(*) from eventmember where regcode = '1000-0000-0003'"));
            Assert.Equal(1, Kiosk.Count("select count(*) from eventmember where regcode = '1000-0000-0001'"));
        }

        [Fact]
        public void SyncIsAnsweredOverTcpAndImported()
        {
            BrasalioConsole.AddSigninState("OTHER", Kiosk.Member1, "总签到", "2026-12-14 09:00:00");
            BrasalioConsole.AddSigninState("OTHER", Kiosk.Member2, "总签到", "2026-12-14 11:00:00");
            TcpListener asker = new TcpListener(IPAddress.Loopback, 2000);
            asker.Start();
            // The request names the address to answer over TCP and a cutoff time between the two
            // signins. Only the later signin comes back, followed by the "|__" terminator.
            Send("sync", "127.0.0.1,2026-12-14 10:00:00");
            string answer = Receive(asker);
            Assert.Equal("OTHER|" + Kiosk.Member2 + "|总签到|2026-12-14 11:00:00|__", answer);

            DataAccess.Exec("delete from signin");
            // Port 2000 is free again because Receive stopped the asker. The kiosk's own listener
            // must import the answer as a signin row.
            BrasalioConsole.StartTcpListener();
            Kiosk.WaitFor(() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Any(e => e.Port == 2000));
            BrasalioConsole.SendTcpMessage("127.0.0.1", answer);
            Kiosk.WaitFor(() => Kiosk.Count("select count(*) from signin where ticket_no = '1000-0000-0002'") == 1);
        }

        [Fact]
        public void TcpMessagesReachTheirOwnHosts()
        {
            TcpListener first = new TcpListener(IPAddress.Loopback, 2000);
            // Both listeners share port 2000 on different loopback addresses, so a message
            // reaching the wrong one shows up as a mismatch.
            TcpListener second = new TcpListener(IPAddress.Parse("127.0.0.2"), 2000);
            first.Start();
            second.Start();
            BrasalioConsole.SendTcpMessage("127.0.0.1", "first");
            BrasalioConsole.SendTcpMessage("127.0.0.2", "second");
            Assert.Equal("first", Receive(first));
            Assert.Equal("second", Receive(second));
        }

        [Fact]
        public void UnknownTypeReachesTheStatus()
        {
            // A type with no handler of its own puts its data on the status label.
            Send("notice", "请到二号门");
            Kiosk.WaitFor(() => Kiosk.Form.Controls.Find("lblStatus", true)[0].Text == "请到二号门");
        }
    }
}
