/*
 * Logs errors through NLog under the given logger name, falling back to "utils" when the name is
 * null or empty. It also turns a pay-state code into text: 0 and 1 map to labels, and any other
 * value shows as its number, so 2 becomes "2".
 */
using NLog;

namespace brasalio
{
    public class utils
    {
        /// <summary>
        /// 写日志
        /// </summary>
        public static void WriteLog(string text, string name)
        {
            LogManager.GetLogger(string.IsNullOrEmpty(name) ? "utils" : name).Error(text);
        }

        /// <summary>
        /// 支付状态文字
        /// </summary>
        public static string GetPayStatus(int paystate)
        {
            switch (paystate)
            {
                case 0:
                    return "未支付";
                case 1:
                    return "已支付";
                default:
                    return paystate.ToString();
            }
        }
    }
}
