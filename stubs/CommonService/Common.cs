// Stand-in for the maker's shared library CommonService: logging and tip texts.
using System;
using System.Collections.Generic;

namespace CommonService
{
    public class LogHelper
    {
        /// <summary>
        /// Writes a timestamped line to standard error.
        /// </summary>
        public static void Info(string msg, string name)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + name + "] " + msg);
        }
    }

    public class TipsMsg
    {
        private static readonly Dictionary<string, string> tips = new Dictionary<string, string>
        {
            { "20042", "保存订单支付明细失败" }
        };

        /// <summary>
        /// The tip text for a code; an unknown code gives the code itself.
        /// </summary>
        public static string GetTipInfo(string code)
        {
            return tips.TryGetValue(code, out string tip) ? tip : code;
        }
    }
}
