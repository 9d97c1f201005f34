// Stand-in for the card service: checks each request's HMAC-SHA256 sign with the merchant's key,
// issues certificates and keeps card balances in memory for the life of the process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CardService
{
    public class Card
    {
        public string card_no;
        public string card_sn;
        public string status;
        public string card_type;
        public string card_value;
        public decimal card_balance;
        public string last_use_time = "";
        public string last_use_shop = "";
    }

    public class CardServer
    {
        private class Merchant
        {
            public string merchant_id;
            public string key;
        }

        private class CardData
        {
            public List<Merchant> merchants;
            public List<Card> cards;
        }

        public readonly List<Card> Cards;
        private readonly List<Merchant> merchants;
        private readonly HashSet<string> certificates = new HashSet<string>();
        private readonly HttpListener listener = new HttpListener();

        public CardServer(string prefix, string cardsJson)
        {
            CardData data = JsonConvert.DeserializeObject<CardData>(cardsJson);
            Cards = data.cards;
            merchants = data.merchants;
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (HttpListenerException) { return; }
                    string body = new System.IO.StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    string action = context.Request.Url.AbsolutePath.TrimEnd('/').Split('/').Last();
                    byte[] reply = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(Handle(action, JObject.Parse(body))));
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.OutputStream.Write(reply, 0, reply.Length);
                    context.Response.Close();
                }
            });
        }

        public void Stop()
        {
            listener.Stop();
        }

        private object Handle(string action, JObject req)
        {
            string Field(string name) => (string)req[name] ?? "";
            Merchant merchant = merchants.FirstOrDefault(m => m.merchant_id == Field("merchant_id"));
            if (merchant == null)
            {
                return Refuse(1001, "商户不存在");
            }
            // The sign covers every posted field but sign whose value is not empty, in ordinal key order.
            string signed = string.Join("&", req.Properties()
                .Where(p => p.Name != "sign" && !string.IsNullOrEmpty((string)p.Value))
                .OrderBy(p => p.Name, StringComparer.Ordinal)
                .Select(p => p.Name + "=" + (string)p.Value));
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(merchant.key)))
            {
                if (Convert.ToHexStringLower(hmac.ComputeHash(Encoding.UTF8.GetBytes(signed))) != Field("sign"))
                {
                    return Refuse(1002, "签名错误");
                }
            }
            if (action == "cert")
            {
                string certificate = Guid.NewGuid().ToString("N");
                certificates.Add(merchant.merchant_id + "/" + certificate);
                return Answer(new { certificate });
            }
            Card card = Cards.FirstOrDefault(c => c.card_no == Field("card_no") && c.card_sn == Field("card_sn"));
            if (card == null)
            {
                return Refuse(2001, "卡不存在");
            }
            if (action == "query")
            {
                return Answer(new { card.card_no, card.status, card.card_type, card.card_value, card_balance = Money(card.card_balance), card.last_use_time, card.last_use_shop });
            }
            if (action != "pay" && action != "refund")
            {
                return Refuse(1003, "不支持的接口:" + action);
            }
            if (!certificates.Contains(merchant.merchant_id + "/" + Field("certificate")))
            {
                return Refuse(2002, "证书无效");
            }
            if (!decimal.TryParse(Field(action == "pay" ? "payment_amount" : "refund_amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal amount))
            {
                return Refuse(2003, "金额错误");
            }
            if (action == "pay")
            {
                if (amount > card.card_balance)
                {
                    return Refuse(2004, "卡余额不足");
                }
                amount = -amount;
            }
            card.card_balance += amount;
            card.last_use_time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            card.last_use_shop = Field("shop_id");
            return Answer(new { card.card_no, card_balance = Money(card.card_balance) });
        }

        private static string Money(decimal value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static object Answer(object data)
        {
            return new { code = 0, errcode = 0, msg = "success", data };
        }

        private static object Refuse(int errcode, string errmsg)
        {
            return new { code = 1, errcode, errmsg, msg = errmsg };
        }
    }
}
