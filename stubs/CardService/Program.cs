// Stand-in for the card service: serves cert, query, pay and refund on the prefix given as its
// argument, with the merchants and cards of cards.json.
using System;
using System.IO;
using System.Threading;

namespace CardService
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8090/";
            CardServer server = new CardServer(prefix, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "cards.json")));
            server.Start();
            Console.WriteLine("card service stand-in on " + prefix + ", Ctrl+C stops it");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
