/*
 * Sends commands to other clients over UDP through BrasalioConsole.SendUDPMessage, each as a
 * command name, a receiver and a payload. Most commands go to "*"; sync goes only to the named
 * receiver. Sync first opens a local TCP listener, then sends this machine's address and last
 * sign-in date, so the peer can reply over TCP.
 */
using System.Net;
using NLog;

namespace brasalio.message
{
    class request {
        #region field
        public static Logger logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region method
        public static void echo() {
            BrasalioConsole.SendUDPMessage("echo", "*", "");
        }

        public static void stop() {
            BrasalioConsole.SendUDPMessage("stop", "*", "");
        }

        public static void start() {
            logger.Info("检测已启动客户端……");
            BrasalioConsole.SendUDPMessage("start", "*", "");
        }
        
        public static void sync(string receiver) {
            logger.Info("向客户端{0}请求同步签到数据", receiver);
            // The listener starts before the UDP request goes out, because response.sync on the
            // peer answers at once by TCP to the address in the payload.
            BrasalioConsole.StartTcpListener();
            // The payload is "address,date"; response.sync splits it on the comma and reads the
            // first two fields.
            BrasalioConsole.SendUDPMessage("sync", receiver, ip() + "," + BrasalioConsole.GetLastSigninDate());
        }

        public static void signin(string data) {
            BrasalioConsole.SendUDPMessage("signin", "*", data);
        }

        /// <summary>
        /// Returns the first host address that is not IPv6 link-local, so list order decides
        /// whether it is IPv4 or another IPv6 kind; returns "" when none qualifies.
        /// </summary>
        public static string ip() {
            IPHostEntry ipEntry = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress[] ipAddress = ipEntry.AddressList;
            foreach (var ip in ipAddress) {
                if (!ip.IsIPv6LinkLocal)
                    return ip.ToString();
            }
            return "";
        }

        public static void play(string music) {
            logger.Info("发送音乐编号：{0}", music);
            BrasalioConsole.SendUDPMessage("play", "*", music);
        }

        public static void adduser(string sql) {
            BrasalioConsole.SendUDPMessage("adduser", "*", sql);
        }

        public static void updateuser(string sql) {
            BrasalioConsole.SendUDPMessage("updateuser", "*", sql);
        }
        #endregion
    }
}
