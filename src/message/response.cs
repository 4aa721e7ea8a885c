/*
 * Handles incoming commands, one method for each command that request sends. Most handlers return
 * at once when the sender equals this machine's processor id, so its own broadcasts are not
 * applied twice; stop, play and start skip that early return. Echo and start together build the
 * client list: a start is answered with an echo, and each echo registers its sender. Sync answers
 * a peer's UDP request with TCP data. Adduser and updateuser run received SQL when a user key is
 * found, and log any exception instead of rethrowing it.
 */
using System;
using System.Linq;
using NLog;

namespace brasalio.message
{
    class response
    {
        #region field
        public static Logger logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region method
        public static void echo(string sender) {
            if (sender == BrasalioConsole.GetProcessorId()) return;
            logger.Info("检测到客户端：{0}", sender);
            client.add(sender);

            // A sync is requested only for the first client found while no manager form exists;
            // clients found later do not trigger another sync.
            if (client.list.Count == 1 && client.manager == null)
                request.sync(sender);
            if (client.manager != null)
                client.manager.updateForm();
        }

        public static void start(string sender) {
            logger.Info("客户端{0}启动", sender);
            // Answering with an echo lets the starting peer's response.echo register this machine.
            if (sender != BrasalioConsole.GetProcessorId())
                request.echo();
        }

        public static void stop(string sender) {
            logger.Info("客户端{0}停止", sender);
            // There is no sender check, so this machine's own stop message also goes to
            // client.del.
            client.del(sender);
        }

        public static void sync(string sender, string data) {
            if (sender == BrasalioConsole.GetProcessorId())
                return;
            // If data has no comma, the [1] index below throws IndexOutOfRangeException, and this
            // method does not catch it.
            string ip = data.Split(',')[0];
            string received_timetext = data.Split(',')[1];
            logger.Info("接收到客户端{0}({1})请求同步数据", sender, ip);
            // The export is built from the requester's date and sent to the address from the
            // payload, where request.sync opened a listener.
            data = BrasalioConsole.ExportSyncData(received_timetext);
            BrasalioConsole.SendTcpMessage(ip, data);
        }

        public static void signin(string sender, string data) {
            if (sender == BrasalioConsole.GetProcessorId())
                return;
            BrasalioConsole.AddSigninState(data);
            BrasalioConsole.signin_form.UpdateSigninCount();
        }

        public static void play(string sender, string data) {
            logger.Info("接收音乐编号：{0}", data);
            // There is no sender check, so a machine also applies the music number from its own
            // play broadcast.
            BrasalioConsole.UpdateMusicNo(data);
        }

        public static void adduser(string sender, string data) {
            if (sender == BrasalioConsole.GetProcessorId())
                return;
            logger.Info("添加新的用户数据，sql：{0}", data);
            try {
                if (!string.IsNullOrEmpty(data)) {
                    // Finds the first three hyphen-joined four-digit groups in the SQL, for
                    // example "1234-5678-9012", and uses them as the user key for the existence
                    // check and for printing.
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"\d{4}-\d{4}-\d{4}");
                    var match = reg.Match(data);
                    if (match.Captures.Count > 0) {
                        if (!BrasalioConsole.CheckUserExist(match.Groups[0].Value))
                            DataAccess.Exec(data);
                    }
                    //无论用户是否存在都要打印
                    if (match.Captures.Count > 0 && BrasalioConsole.shared_printer) {
                        //打印用户新办理的消费卡
                        common.PrintHelper printer = new common.PrintHelper();
                        printer.print(match.Groups[0].Value);
                    }
                }
            } catch (Exception ex) {
                // An exception from matching, the database or printing is logged here and not
                // rethrown.
                utils.WriteLog(ex.ToString(), "");
            }
        }

        public static void updateuser(string sender, string data) {
            if (sender == BrasalioConsole.GetProcessorId())
                return;
            logger.Info("更新用户数据，sql：{0}", data);
            try {
                // Unlike adduser, data is not checked for empty; null makes Match throw, and the
                // catch below logs it.
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"\d{4}-\d{4}-\d{4}");
                var match = reg.Match(data);
                if (match.Captures.Count > 0) {
                    if (!BrasalioConsole.CheckUserExist(match.Groups[0].Value) && data.Contains("insert "))
                        DataAccess.Exec(data);    //本机certno不存在就要插入
                    // When a key was found, update statements run whether or not the user exists
                    // locally.
                    if (data.Contains("update ")) {
                        DataAccess.Exec(data);
                    }                    
                }
            } catch (Exception ex) {
                utils.WriteLog(ex.ToString(), "");
            }
        }
        #endregion
    }
}
