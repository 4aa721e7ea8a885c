/*
 * Runs a sign-in station as a set of static members. It holds process-wide settings and form
 * references, builds a small Autofac container in the static constructor, and moves sign-in
 * records between machines. Short control messages travel over UDP port 9050 as four text lines,
 * "sender:", "receiver:", "type:" and "data:"; ReceiveBroadcast reads them in a loop and
 * dispatches on the type. Bulk records travel over TCP port 2000: ThreadParam.TcpClient sends
 * them, and TcpServer receives one batch and imports it through ImportSyncData. Each record is
 * "machine|ticket|venue|date|" followed by "__", the form that ExportSyncData writes and
 * ImportSyncData and UpdateSigninState split.
 */
using Autofac;
using Autofac.Extras.DynamicProxy2;
using Castle.DynamicProxy;
using Castle.DynamicProxy.Generators;
using Common;
using brasalio.common;
using brasalio.message;
using brasalio.model;
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Security.Permissions;
using System.Threading;
using System.Net.Sockets;
using NLog;
using System.Net.NetworkInformation;
using System.Configuration;
using System.Data;
using System.Text.RegularExpressions;

namespace brasalio
{
    public class BrasalioConsole
    {
         /// <summary>
         /// Only the static constructor registers types here and calls Build; registrations added
         /// after Build do not reach container.
         /// </summary>
         static ContainerBuilder builder = new ContainerBuilder();
         /// <summary>
         /// Stays null if building the container throws, because the failure is only logged at
         /// Debug level.
         /// </summary>
         public static IContainer container = null;
        /// <summary>
        /// Cache for GetProcessorId. Empty means it has not been computed yet, so it is rebuilt on
        /// the next call.
        /// </summary>
        private static string _processorId = "";
        public static bool blocked = true;
        public static bool locked = true;
        public static bool ClientLocked = true;
        public static bool shared_printer = false;
        public static bool enable_printer = true;
        public static bool auto_signin = false;
        public static Event CurrentEvent = null;
        public static bool SyncCompletedOver = false;
        public static string eventTitle = string.Empty;
        public static string eventName = string.Empty;
        public static int eventId = 0;

        /// <summary>
        /// 是否开启闸机
        /// </summary>
        public static bool enable_accessControl = false;

        public static SerialPortClass serialPort = null;
        public static Role role;
        public static string venue = "总签到";

        /// <summary>
        /// 自定义设置
        /// </summary>
        public static CustomSetting customSetting;
        /// <summary>
        /// 是否通过数据源读取自定义设置
        /// </summary>
        public static bool customSetting_readFromDataSource = true; // 默认通过数据源读取自定义设置

        public static string currentMusicNo = string.Empty;

        public static Form1 signin_form;
        public static Form1_n signin_form_n;
        public static music music_form;
        public static AddUser2 adduser_form;

        public static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        public static bool confirm = false;

        public static Display display_form;

        public static ucSignin signinControl;

        public static bool AutoLogoff = false;

        public static string tcpMessage = string.Empty;

        /// <summary>
        /// Runs once, before the first access to any static member. Any exception is swallowed
        /// after logging, so later code sees a null container instead of a type-initialization
        /// failure.
        /// </summary>
        static BrasalioConsole()
        {
            try
            {
                // Must come before the first proxy is generated, so that Castle proxy classes do
                // not copy UIPermissionAttribute from the classes they proxy.
                AttributesToAvoidReplicating.Add<UIPermissionAttribute>();
                // EnableClassInterceptors makes Autofac return a generated subclass of search;
                // only its virtual members can be intercepted.
                builder.RegisterType<search>().EnableClassInterceptors();
                // Registered under its own type so the container can resolve it.
                builder.RegisterType<SigninAop>();
                container = builder.Build();
            }
            catch (Exception ex)
            {
                logger.Debug(ex.Message);
            }
        }

        public static string GetMachineName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// 获取系统唯一编码
        /// </summary>
        /// <returns></returns>
        public static string GetProcessorId()
        {
            // The ID is computed only while the cache is empty. A host with no IPv4 address
            // therefore keeps returning "" and repeats the DNS lookup on every call.
            if (string.IsNullOrEmpty(_processorId))
            {
                IPHostEntry ipHostEntry = Dns.GetHostEntry(Dns.GetHostName());
                foreach (IPAddress ipAddress in ipHostEntry.AddressList)
                {
                    if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        // Adds the hyphen only between parts, so the result never starts or ends
                        // with "-".
                        if (_processorId != null && _processorId.Length > 0)
                        {
                            _processorId += "-";
                        }
                        _processorId += ipAddress.ToString().Substring(ipAddress.ToString().LastIndexOf(".") + 1);
                    }
                }
            }
            return _processorId;
        }

        /// <summary>
        /// Reads appSettings "enableKZP" on every access. A missing or non-boolean value yields
        /// false, because TryParse writes false when it fails.
        /// </summary>
        public static bool EnableKZP
        {
            get
            {
                bool result = false;
                bool.TryParse(ConfigurationManager.AppSettings["enableKZP"], out result);
                return result;
            }
        }

        /// <summary>
        /// 广播udp消息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="message"></param>
        /// <param name="receiver">接受者的IP地址</param>
        public static void SendUDPMessage(string type, string receiver, string message)
        {
            // The socket is created outside the try block, so the finally block can always close
            // it, even when sending fails.
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                // 定义远程服务器端点
                IPEndPoint remote = new IPEndPoint(IPAddress.Broadcast, 9050);

                string sender = GetProcessorId();//与response中跳过本机消息时比较的编号一致
                StringBuilder sb = new StringBuilder();
                // The data field must not contain '\n'. The receiver splits on newlines and keeps
                // only the fourth line as data.
                sb.Append("sender:" + sender + "\n");
                sb.Append("receiver:" + receiver + "\n");
                sb.Append("type:" + type + "\n");
                sb.Append("data:" + message);
                message = sb.ToString();
                logger.Debug(message);
                byte[] msg = Encoding.UTF8.GetBytes(message);
                
                
                // Without the Broadcast option, sending to IPAddress.Broadcast throws a
                // SocketException.
                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

                sock.SendTo(msg, remote);
            }
            catch (Exception ex)
            {
                // Send failures are only logged and never reach the caller.
                utils.WriteLog(ex.ToString(),"");
            }
            finally
            {
                sock.Close();
            }
        }

        /// <summary>
        /// 广播udp消息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="message"></param>
        /// <param name="receiver">接受者的IP地址</param>
        public static void SendUDPMessage(string type, string receiver, string message,string receiverIP)
        {
            // Sends the same four-line format, but unicast to receiverIP on port 9050. An
            // unparsable receiverIP throws inside the try block and is only logged.
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                // 定义远程服务器端点
                IPEndPoint remote = new IPEndPoint(IPAddress.Parse(receiverIP), 9050);

                StringBuilder sb = new StringBuilder();
                // This overload uses the literal "temp_sender" instead of GetProcessorId, so
                // receivers that compare the sender against their own processor ID never match it.
                sb.Append("sender:temp_sender\n");
                sb.Append("receiver:" + receiver + "\n");
                sb.Append("type:" + type + "\n");
                sb.Append("data:" + message);
                message = sb.ToString();
                logger.Debug(message);
                byte[] msg = Encoding.UTF8.GetBytes(message);

                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);

                sock.SendTo(msg, remote);
            }
            catch (Exception ex)
            {
                utils.WriteLog(ex.ToString(), "");
            }
            finally
            {
                sock.Close();
            }
        }

        /// <summary>
        /// Blocks the calling thread: it binds port 9050 on all interfaces and handles one datagram
        /// per loop pass until the parsed data equals "finish".
        /// </summary>
        public static void ReceiveBroadcast(Form1 form)
        {
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            IPEndPoint ipep = new IPEndPoint(IPAddress.Any, 9050);

            try
            {
                // Fails with a SocketException if another socket already holds port 9050. That
                // exception is caught below, and the method returns without listening.
                sock.Bind(ipep);

                // ReceiveFrom needs an EndPoint to overwrite; after each receive, remote holds the
                // address of the datagram's sender.
                EndPoint remote = ipep;

                string data = string.Empty;
                string type = string.Empty;

                do
                {
                    string sender = ReceiveUDPMessage(sock, ref remote, ref data, ref type);//不断监听广播包                    
                    switch(type)
                    {
                        case "start":
                            response.start(sender);
                            break;
                        case "stop":
                            response.stop(sender);
                            break;
                        case "echo":
                            response.echo(sender);
                            break;
                        case "sync":
                            response.sync(sender, data);
                            break;
                        case "signin":
                            response.signin(sender, data);
                            break;
                        case "play":
                            response.play(sender, data);
                            break;
                        case "adduser":
                            response.adduser(sender, data);
                            break;
                        case "updateuser":
                            response.updateuser(sender, data);
                            break;
                        // Malformed packets also land here, because ReceiveUDPMessage leaves type
                        // empty for them. For example, a raw "finish" datagram goes to
                        // UpdateFormStatus("finish") and then ends the loop.
                        default:
                            form.UpdateFormStatus(data);
                            break;
                    }                    
                }
                while (data != "finish");
            }
            catch (SocketException ex)
            {
                // Only SocketException is caught. Any other exception from a response handler or
                // the form propagates once the finally block has closed the socket.
                utils.WriteLog(ex.ToString(), "");
            }
            finally
            {
                sock.Close();
            }
        }

        public static string ReceiveUDPMessage(Socket sock, ref EndPoint ep, ref string stringData,ref string type)
        {
            // A datagram larger than 1024 bytes makes ReceiveFrom throw a SocketException, which
            // ends ReceiveBroadcast's loop.
            byte[] data = new byte[1024];
            int recv = sock.ReceiveFrom(data, ref ep);
            stringData = Encoding.UTF8.GetString(data, 0, recv);
            string[] txts = stringData.Split('\n');
            // With fewer than four lines, stringData keeps the whole raw text and type and sender
            // come back empty; the caller then treats it as a status update.
            if (txts.Length < 4)
            {
                type = string.Empty;
                return string.Empty;
            }
            // Each prefix is removed only at the start of its line; a line without the prefix is
            // kept whole. Lines after the fourth are ignored.
            var sender = Regex.Replace(txts[0], @"^sender:", "");
            var receiver = Regex.Replace(txts[1], @"^receiver:", "");
            type = Regex.Replace(txts[2], @"^type:", "");
            stringData = Regex.Replace(txts[3], @"^data:", "");
            return sender;
        }

        /// <summary>
        /// 导出签到数据
        /// </summary>
        /// <returns>
        /// 
        /// </returns>
        public static string ExportSyncData(string last_signin_date)
        {
            // Records are filtered by date only when last_signin_date is non-empty.
            string sql = "select * from signin where signin_date";
            if (!string.IsNullOrEmpty(last_signin_date))
                sql = string.Format("select * from signin where signin_date > '{0}'",SqlText(last_signin_date));
            DataSet ds = DataAccess.GetDataSet(sql);            
            StringBuilder sb = new StringBuilder();
            if (CheckRow(ds))
            {
                DataRowCollection drs = ds.Tables[0].Rows;
                foreach (DataRow dr in drs)
                {
                    sb.Append(dr["machine_name"]);
                    sb.Append("|");
                    sb.Append(dr["ticket_no"]);
                    sb.Append("|");
                    sb.Append(dr["venue_name"]);
                    sb.Append("|");
                    // Dates are always written as "yyyy-MM-dd HH:mm:ss", the same text form that
                    // ImportSyncData stores and GetLastSigninDate returns.
                    sb.Append(Convert.ToDateTime(dr["signin_date"]).ToString("yyyy-MM-dd HH:mm:ss"));
                    sb.Append("|");
                    // Each record ends with "|" and then "__"; for example,
                    // "PC1|A001|Hall|<date>|__". The importer splits on "__", so the trailing
                    // empty piece is skipped.
                    sb.Append("__");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 汇出csv和img文件
        /// </summary>
        public static string ExportCsvData()
        {
            // Exports every row, unfiltered. Values are written unquoted, so a comma inside a
            // value shifts the columns after it.
            DataSet ds = DataAccess.GetDataSet("select * from signin");
            StringBuilder sb = new StringBuilder();
            sb.Append("机器名称");
            sb.Append(",");
            sb.Append("门票编号");
            sb.Append(",");
            sb.Append("会场名称");
            sb.Append(",");
            sb.Append("签到时间");
            sb.Append(",");
            sb.Append("同步时间");
            sb.Append("\n");
            if (CheckRow(ds))
            {
                DataRowCollection drs = ds.Tables[0].Rows;
                foreach (DataRow dr in drs)
                {
                    sb.Append(dr["machine_name"]);
                    sb.Append(",");
                    sb.Append(dr["ticket_no"]);
                    sb.Append(",");
                    sb.Append(dr["venue_name"]);
                    sb.Append(",");
                    sb.Append(dr["signin_date"]);
                    sb.Append(",");
                    sb.Append(dr["sync_date"]);
                    sb.Append("\n");
                }
            }
                        
            // The relative "data" folder is resolved against the process's current working
            // directory.
            if (!Directory.Exists("data"))
                Directory.CreateDirectory("data");

            // The file name has one-second resolution, so each export in a different second gets
            // its own file.
            string filePathName = "data/" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv";
            FileStream fs = File.Open(filePathName, FileMode.OpenOrCreate);
            // A StreamWriter using Encoding.UTF8 writes a byte-order mark at the start of the
            // file.
            StreamWriter sw = new StreamWriter(fs, Encoding.UTF8);
            sw.Write(sb.ToString());
            sw.Flush();
            sw.Close();
            // Returns the relative path, not an absolute one.
            return filePathName;
        }

        /// <summary>
        /// 导入签到数据
        /// </summary>
        /// <param name="message"></param>
        /// <param name="total"></param>
        public static int ImportSyncData(string message,out int total)
        {
            StringBuilder sb = new StringBuilder();
            // The NOT EXISTS guard makes the import idempotent per (ticket_no, machine_name).
            // Re-sending the same records adds no rows, and sync_date is set to the import time.
            string fmt = @"insert into signin(ticket_no,machine_name,venue_name,signin_date,sync_date)
select '{0}','{1}','{2}','{3}','{4}'
where not exists(select * from signin where ticket_no = '{0}' and machine_name = '{1}');";
            // A message such as "a|b|c|d|__e|f|g|h|__" splits into two records and a trailing
            // empty string, and the empty string is skipped.
            var records = Regex.Split(message, "__");
            total = 0;
            foreach (var record in records)
            {
                if(string.IsNullOrEmpty(record))
                    continue;

                logger.Info(record);
                // total counts every non-empty record received, including ones the guard later
                // drops as duplicates.
                total++;
                // Each record needs at least four '|'-separated fields; a shorter one throws
                // IndexOutOfRangeException out of this method.
                string[] kvs = record.Split('|');
                var machine_name = kvs[0];                
                var ticket_no = kvs[1];
                var venue_name = kvs[2];
                var sign_date = kvs[3];
                sb.Append(string.Format(fmt, SqlText(ticket_no), SqlText(machine_name), SqlText(venue_name), SqlText(sign_date), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            }

            // Regex.Split always returns at least one element, so ExecTrans is called even when
            // every record was empty and sb is "".
            if(records.Length>0)
                return DataAccess.ExecTrans(sb.ToString());

            return 0;
        }

        /// <summary>
        /// True only when the first table exists and has at least one row.
        /// </summary>
        private static bool CheckRow(DataSet ds)
        {
            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0;
        }

        private static string SqlText(string value)
        {
            // Doubles single quotes so a value can sit inside a quoted SQL literal. A null value
            // stays null, and string.Format renders it as empty.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 增加一条签到记录
        /// </summary>
        /// <param name="message"></param>
        public static void AddSigninState(string message)
        {
            // Splitting happens outside the try block of the other overload, so a message with
            // fewer than four fields throws to the caller.
            string[] kvs = message.Split('|');
            var machine_name = kvs[0];            
            var ticket_no = kvs[1];
            var venue_name = kvs[2];
            var sign_date = kvs[3];
            AddSigninState(machine_name, ticket_no, venue_name, sign_date);
        }

        /// <summary>
        /// 增加一条签到记录
        /// </summary>
        /// <param name="message"></param>
        public static void AddSigninState(string machine_name,string ticket_no,string venue_name,string signin_date)
        {
            // Unlike ImportSyncData, this insert has no duplicate check; calling it twice for the
            // same ticket adds two rows.
            string sql = "insert into signin(ticket_no,venue_name,signin_date,machine_name,sync_date) values('{0}','{1}','{2}','{3}','{4}')";
            try
            {
                sql = string.Format(sql, SqlText(ticket_no), SqlText(venue_name), SqlText(signin_date), SqlText(machine_name), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                DataAccess.Exec(sql);
            }
            catch(Exception ex)
            {
                utils.WriteLog(ex.ToString(), "");
                // On a database error, the method logs and returns before the success log line, so
                // "用户签到" is logged only for stored rows.
                return;
            }

            BrasalioConsole.logger.Info("用户签到：机器名称：{0},门票编号：{1},会场名称：{2},签到时间：{3}", machine_name, ticket_no, venue_name, signin_date);
        }

        public static int UpdateSigninState(string message, string venueName)
        {
            var records = Regex.Split(message, "__");
            foreach (string record in records)
            {
                if (!string.IsNullOrEmpty(record))
                    AddSigninState(record);
            }
            // Counts the non-empty records attempted, not the rows actually stored, because
            // AddSigninState swallows database errors.
            return records.Count(record => !string.IsNullOrEmpty(record));
        }

        /// <summary>
        /// 检查签到记录是否存在
        /// </summary>
        /// <param name="ticket_no"></param>
        /// <param name="venue_name"></param>
        /// <returns></returns>
        public static bool CheckSigninExist(string ticket_no, string venue_name)
        {
            // A match requires both the ticket and the venue. A ticket signed in at another venue
            // returns false here.
            string sql = "select * from signin where ticket_no = '{0}' and venue_name = '{1}'";
            sql = string.Format(sql, SqlText(ticket_no), SqlText(venue_name));
            DataSet ds = DataAccess.GetDataSet(sql);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                return true;

            return false;
        }

        /// <summary>
        /// 检查用户是否存在
        /// </summary>
        /// <param name="ticket_no"></param>
        /// <returns></returns>
        public static bool CheckUserExist(string ticket_no)
        {
            DataSet ds = DataAccess.GetDataSet(string.Format("select * from eventmember where regcode = '{0}'",SqlText(ticket_no)));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// 获取用户邮箱或姓名
        /// </summary>
        /// <param name="ticket_no"></param>
        /// <returns></returns>
        public static string GetUserNameOrEmail(string ticket_no)
        {
            DataSet ds = DataAccess.GetDataSet(string.Format("select * from eventmember where regcode = '{0}'", SqlText(ticket_no)));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                object email = ds.Tables[0].Rows[0]["email"];
                object name = ds.Tables[0].Rows[0]["name"];
                // A database NULL arrives as DBNull, whose ToString() is "". An empty or NULL name
                // therefore falls back to the email.
                if (name == null || name.ToString() == "")
                    return email.ToString();
                else
                    return name.ToString();
            }
            return "";
        }

        /// <summary>
        /// 检查场景是否授权
        /// </summary>
        /// <param name="ticket_no"></param>
        /// <returns></returns>
        public static bool CheckScenes(string ticket_no)
        {
            DataSet ds = DataAccess.GetDataSet(string.Format("select * from eventmember where regcode = '{0}'", SqlText(ticket_no)));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // An empty scenes value means the member may enter any venue.
                if (string.IsNullOrEmpty(ds.Tables[0].Rows[0]["scenes"].ToString()))
                    return true;
                else
                {
                    var scenes = ds.Tables[0].Rows[0]["scenes"].ToString();
                    var arr = scenes.Split(',');
                    // Compares exact, case-sensitive, untrimmed pieces against the current venue.
                    // For example, "A,B" allows "B", but "A, B" yields " B" and does not.
                    return arr.Contains(venue); 
                }
            }
            // An unknown ticket is never authorized.
            return false;
        }

        /// <summary>
        /// 检查是否挂失
        /// </summary>
        /// <param name="ticket_no"></param>
        /// <returns></returns>
        public static bool ReportLoss(string ticket_no)
        {
            DataSet ds = DataAccess.GetDataSet(string.Format("select * from eventmember where regcode = '{0}'", SqlText(ticket_no)));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // Only the exact text "1" counts as reported lost.
                return ds.Tables[0].Rows[0]["reportLoss"].ToString() == "1";
            }
            return false;
        }

        public static bool Leave(string ticket_no)
        {            
            // Looks only at the first sign-in row for this ticket at the current venue, and checks
            // its status against "3".
            DataSet ds = DataAccess.GetDataSet(string.Format("select * from signin where ticket_no = '{0}' and venue_name = '{1}'", SqlText(ticket_no),SqlText(BrasalioConsole.venue)));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0]["status"].ToString() == "3";
            }
            return false;
        }

        public static string GetPayStateAndTicket(string ticket_no, out string ticket)
        {
            DataSet ds = DataAccess.GetDataSet(string.Format("select * from eventmember where regcode = '{0}'", SqlText(ticket_no)));
            ticket = string.Empty;
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                ticket = ds.Tables[0].Rows[0]["ticketinfo"].ToString();
                // Returns the raw paystate text. Both it and ticket stay empty when no member
                // matches.
                return ds.Tables[0].Rows[0]["paystate"].ToString();
            }
            return "";
        }

        /// <summary>
        /// 根据门票编号获取用户信息
        /// </summary>
        /// <param name="ticket_no"></param>
        /// <returns></returns>
        public static member GetMemberInfo(string ticket_no)
        {
            member member = new member();
            // The left join keeps members who have no ticket row; for them, tickettitle reads as
            // "". When several ticket rows exist, only the first one returned is used.
            DataSet ds = DataAccess.GetDataSet(string.Format("select m.*, t.title as tickettitle from eventmember m left join memberTicket t on m.id = t.memberid where m.regcode = '{0}'", SqlText(ticket_no)));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // A NULL paystate makes Convert.ToInt32 throw InvalidCastException.
                member.paystate = utils.GetPayStatus(Convert.ToInt32(ds.Tables[0].Rows[0]["paystate"]));
                member.ticketinfo = ds.Tables[0].Rows[0]["tickettitle"].ToString();
                member.email = ds.Tables[0].Rows[0]["email"].ToString();
                member.name = ds.Tables[0].Rows[0]["name"].ToString();
                member.company = ds.Tables[0].Rows[0]["company"].ToString();
                member.address = ds.Tables[0].Rows[0]["address"].ToString();
                member.regcode = ds.Tables[0].Rows[0]["regcode"].ToString();
                member.reportLoss = ds.Tables[0].Rows[0]["reportLoss"].ToString() == "1";
            }
            
            // Never returns null: an unmatched ticket yields a member with default field values.
            return member;
        }

        /// <summary>
        /// 根据用户名或邮箱获取信息
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static member SearchMemberInfo(string input)
        {
            member member = new member();
            // Matches a substring of the name or email within the current eventId. SqlText does
            // not escape '%' or '_', so those characters in the input still act as wildcards.
            DataSet ds = DataAccess.GetDataSet(string.Format("select m.*, t.title as tickettitle from eventmember m left join memberTicket t on m.id = t.memberid where (name like '%{0}%' or email like '%{0}%') and m.eventid = '{1}'", SqlText(input),eventId));
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                member.paystate = utils.GetPayStatus(Convert.ToInt32(ds.Tables[0].Rows[0]["paystate"]));
                member.ticketinfo = ds.Tables[0].Rows[0]["tickettitle"].ToString();
                member.email = ds.Tables[0].Rows[0]["email"].ToString();
                member.name = ds.Tables[0].Rows[0]["name"].ToString();
                member.company = ds.Tables[0].Rows[0]["company"].ToString();
                member.address = ds.Tables[0].Rows[0]["address"].ToString();
                member.regcode = ds.Tables[0].Rows[0]["regcode"].ToString();
                member.reportLoss = ds.Tables[0].Rows[0]["reportLoss"].ToString() == "1";
            }

            return member;
        }

        public static void StartTcpListener()
        {
            // The thread is a foreground thread, so the process stays alive while TcpServer waits
            // for a connection.
            Thread thread = new Thread(TcpServer);
            thread.Start();
        }

        public static void SendTcpMessage(string ip, string message)
        {
            // Returns at once. Each call starts its own thread, and delivery errors are only
            // logged by ThreadParam.TcpClient.
            Thread thread = new Thread(() => ThreadParam.TcpClient(ip, message));
            thread.Start();
        }

        /// <summary>
        /// 创建服务器，同步签到数据
        /// </summary>
        public static void TcpServer()
        {
            // Serves exactly one connection; another sync needs a new call to StartTcpListener.
            TcpListener tcpListener = null;
            TcpClient tcpClient = null;
            try
            {                
                BrasalioConsole.logger.Info("准备同步签到数据，等待连接……");

                tcpListener = new TcpListener(IPAddress.Any, 2000);
                tcpListener.Start();
                tcpClient = tcpListener.AcceptTcpClient();
                BrasalioConsole.logger.Info("客户端连接成功！开始接收签到数据");
                
                NetworkStream networkStream = tcpClient.GetStream();
                string message = string.Empty;
                byte[] data = new byte[1024];
                // Read returns 0 only when the sender closes its side. Import therefore starts
                // only after ThreadParam.TcpClient closes the stream.
                int count = networkStream.Read(data, 0, data.Length);
                while (count > 0)
                {
                    message += Encoding.UTF8.GetString(data, 0, count);
                    count = networkStream.Read(data, 0, data.Length);
                    networkStream.Flush();
                }
                int total_records = 0;
                int synced_records = ImportSyncData(message, out total_records);
                // In the message, {1} is the number of records received and {0} is the ExecTrans
                // result.
                BrasalioConsole.logger.Info("共接收{1}条签到数据,同步{0}条", synced_records, total_records);

                tcpClient.Close();
                tcpListener.Stop();
                
                // Requires signin_form to be set. If it is null, the resulting exception is caught
                // and logged below.
                BrasalioConsole.signin_form.UpdateSigninCount();
            }
            catch (Exception ex)
            {
                utils.WriteLog(ex.ToString(), "");
                if (tcpClient != null)
                    tcpClient.Close();
                if (tcpListener != null)
                    tcpListener.Stop();
            }
        }

        public static string GetLastSigninDate()
        {
            DataSet ds = DataAccess.GetDataSet("select signin_date from signin order by signin_date desc limit 1");
            if (CheckRow(ds))
            {
                // Steps back one minute so the next export overlaps slightly; for example, a
                // latest sign-in at 10:30:15 gives 10:29:15. ImportSyncData's guard drops the
                // repeated rows.
                var last_signin = Convert.ToDateTime(ds.Tables[0].Rows[0][0]).AddMinutes(-1);
                return last_signin.ToString("yyyy-MM-dd HH:mm:ss");
            }
            // "" when the table is empty.
            return "";
        }

        internal static void UpdateMusicNo(string data)
        {
            // If no music form exists, the number is discarded instead of stored for later.
            if (music_form != null)
            {
                currentMusicNo = data;
                music_form.UpdateMusicNo();
            }
        }

        public static bool IsAuthority(Control ctr)
        {
            // A new repository is created on every call.
            EventRepository rep = new EventRepository();
            return rep.IsAuthority(ctr);
        }

        /// <summary>
        /// 控制模块加载是否未打开
        /// </summary>
        /// <param name="type"></param>
        /// <param name="action"></param>
        public static void ShowForm(Type type,string action="")
        {
            // Finds an open form whose Name equals the type's Name and brings it to the front, so
            // only one window per type is opened through this method.
            if (type != null)
            {
                bool hasForm = false;
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Name == type.Name)
                    {
                        form.Visible = true;
                        form.Activate();
                        form.WindowState = FormWindowState.Normal;
                        hasForm = true;
                        break;
                    }
                }
                if (!hasForm)
                {
                    Form frm = null;
                    // A non-blank action calls a constructor that takes one string. If the type
                    // lacks that constructor, or a parameterless one, Activator throws
                    // MissingMethodException.
                    if (!string.IsNullOrWhiteSpace(action))
                    {
                        frm = (Form)Activator.CreateInstance(type, action);
                    }
                    else
                    {
                        frm = (Form)Activator.CreateInstance(type);
                    }
                    if (frm != null)
                    {
                        frm.Show();
                    }
                }
            }
        }

        /// <summary>
        /// 判断FORM窗体是否已经存在
        /// </summary>
        /// <param name="ctr">FORM</param>
        /// <returns></returns>
        public static Form ShowForm(Form ctr, string action="", bool autoShow=true, bool isModal=true)
        {
            // Matches on both Name and Text. When an existing form matches, that form is
            // activated, but the caller's ctr is what gets returned.
            if (ctr != null)
            {
                bool hasForm = false;
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Name == ctr.Name && form.Text==ctr.Text)
                    {
                        form.Visible = true;
                        form.Activate();
                        form.WindowState = FormWindowState.Normal;
                        hasForm = true;
                        break;
                    }
                }
                if (!hasForm && autoShow)
                {
                    // With the defaults, ShowDialog blocks the caller until the form closes.
                    if (isModal)
                        ctr.ShowDialog();
                    else
                        ctr.Show();
                }
                return ctr;
            }
            else
                return new Form();
        }
    }

    class ThreadParam
    {
        public static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Connects to ip on port 2000 and writes the whole message. Closing the stream and client
        /// is what ends TcpServer's read loop on the other side.
        /// </summary>
        public static void TcpClient(string ip, string message)
        {
            TcpClient client = null;
            try
            {
                logger.Info("开始发送签到数据");
                client = new TcpClient(ip, 2000);
                NetworkStream networkStream = client.GetStream();
                byte[] data = Encoding.UTF8.GetBytes(message);
                networkStream.Write(data, 0, data.Length);

                networkStream.Close();
                client.Close();
            }
            catch (Exception ex)
            {               
                utils.WriteLog(ex.ToString(), "");        
                if (client != null)
                    client.Close();
            }
        }
    }
}
