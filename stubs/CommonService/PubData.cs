// Stand-in for the maker's shared library CommonService: message objects.
using System;

namespace CommonService.PubData
{
    public class MsgInfo
    {
        public string code;
        public string msg;
    }

    public class ErrorMsg
    {
        public static MsgInfo E2001(string msg)
        {
            return new MsgInfo { code = "2001", msg = msg };
        }

        public static MsgInfo E2001(string func, string msg, string tip)
        {
            return new MsgInfo { code = "2001", msg = func + ":" + msg + tip };
        }

        public static MsgInfo E2002(string msg)
        {
            return new MsgInfo { code = "2002", msg = msg };
        }

        public static MsgInfo E1002(string func, string msg, Exception e, string tip)
        {
            return new MsgInfo { code = "1002", msg = func + ":" + msg + e.Message + tip };
        }
    }
}
