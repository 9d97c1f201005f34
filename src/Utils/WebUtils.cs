/*
 * Joins a sorted dictionary into a "key=value&key=value" string, in the dictionary's key order.
 */
using System.Collections.Generic;
using System.Text;

namespace GardeLor.Utils
{
    public class WebUtils
    {
        /// <summary>
        /// 把数组所有元素，按照"参数=参数值"的模式用"&"字符拼接成字符串
        /// </summary>
        /// <param name="dicArray">需要拼接的数组</param>
        /// <returns>拼接完成以后的字符串</returns>
        public static string CreateLinkString(SortedDictionary<string, string> dicArray)
        {
            StringBuilder sbString = new StringBuilder();
            foreach (KeyValuePair<string, string> temp in dicArray)
            {
                sbString.Append(temp.Key + "=" + temp.Value + "&");
            }
            // Drops the trailing "&". For example, {a:1, b:2} gives "a=1&b=2", and an empty
            // dictionary gives "".
            int nLen = sbString.Length;
            if (nLen > 0)
            {
                sbString.Remove(nLen - 1, 1);
            }
            return sbString.ToString();
        }
    }
}
