/*
 * Sends a text message to the current event member through an HTTP gateway and returns the
 * gateway's reply. Callers set currentMember, or set it to null and set ticket_no so send looks
 * the member up through PrintHelper. Sending happens only when the enablesmssend setting is true
 * and the configured host matches the gateway's; otherwise send returns "failed".
 */
using System;
using System.Configuration;
using System.Net;
using System.IO;
using NLog;
using System.Web;
using brasalio.model;

namespace brasalio.common
{
    class sms
    {
        protected static Logger logger = LogManager.GetCurrentClassLogger();

        public static string ticket_no = string.Empty;
        /// <summary>
        /// Starts non-null, so the ticket lookup in send runs only after a caller sets this to
        /// null.
        /// </summary>
        public static EventMember currentMember = new EventMember();

        /// <summary>
        /// send sms to mobile
        /// </summary>
        /// <returns></returns>
        public static string send()
        {
            if (currentMember == null)
            {
                if (!string.IsNullOrEmpty(ticket_no))
                {
                    PrintHelper.SetCurrentMember(ticket_no);
                    currentMember = PrintHelper.currentMember;
                }
            }

            if (currentMember == null)
                return string.Empty;

            string sendurl = "http://smsgateway.example/enrolluser/SendSMSAtMcs?user={0}&pwd={1}&phone={2}&msg={3}";
            string jsret = string.Empty;
            try
            {
                string enablesmssend = ConfigurationManager.AppSettings["enablesmssend"] ?? string.Empty;
                // The setting is compared case-insensitively, so "True" also enables sending; a
                // missing key reads as empty and disables it.
                if (enablesmssend.ToLower() == "true" && DataAccess.hostname == "smsgateway.example")
                {
                    var content = HttpUtility.HtmlEncode(string.Format(DataAccess.smstext, currentMember.name, currentMember.company));

                    // Each query value is URL-escaped; the password is sent as the output of
                    // DataAccess.MD5Hash.
                    WebRequest request = WebRequest.Create(string.Format(sendurl,
                        Uri.EscapeDataString(DataAccess.username ?? string.Empty),
                        Uri.EscapeDataString(DataAccess.MD5Hash(DataAccess.userpwd) ?? string.Empty),
                        Uri.EscapeDataString(currentMember.mobile ?? string.Empty),
                        Uri.EscapeDataString(content ?? string.Empty)));
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    Stream resStream = response.GetResponseStream();
                    StreamReader sr = new StreamReader(resStream);
                    jsret = sr.ReadToEnd();
                    response.Close();

                    return jsret;
                }
            }
            catch (Exception ex)
            {
                // Any error is logged and falls through to the "failed" result.
                utils.WriteLog(ex.ToString(), "");
            }
            return "failed";
        }
    }
}
