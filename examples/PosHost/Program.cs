// Does the host's part: reads one request as JSON (the argument, else standard input), hands it
// to PosProc.General and prints the returned bool, the answer and the MsgInfo as JSON.
using System;
using CommonService.PubData;
using GardeLor.Proc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PosHost
{
    public class Program
    {
        public static void Main(string[] args)
        {
            object request = JObject.Parse(args.Length > 0 ? args[0] : Console.In.ReadToEnd());
            bool result = PosProc.General(request, out object answer, out MsgInfo msgInfo);
            Console.WriteLine(JsonConvert.SerializeObject(new { result, answer, msgInfo }, Formatting.Indented));
        }
    }
}
