/*
 * Runs PosProc.General against a live CardServer on a loopback port and a real database, then
 * checks both the card's in-memory balance and the ORDER_PAYMENT_DETAIL rows it writes. xUnit
 * builds one CardServiceFixture for the row1 collection, so card TC0001 and its balance carry over
 * from test to test, and the tests in the collection don't run in parallel with one another. For
 * that reason the tests compare against the balance read just before a call rather than a fixed
 * figure, and each trade uses a fresh order number so row counts belong to one test. A test that
 * changes POS_INTERFACE row 1 puts it back in a finally block through PutRow1Back.
 */
using System;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using CardService;
using CommonService.PubData;
using CommonService.Utils.Db;
using GardeLor.InnerData;
using GardeLor.Proc;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// Starts the card stand-in on a free loopback port and points POS_INTERFACE row 1 at it;
    /// the row it found is put back at the end.
    /// </summary>
    public class CardServiceFixture : IDisposable
    {
        /// <summary>
        /// One merchant and one card starting at 100.00; the merchant id and key are the VAL1 and
        /// APPKEY that PutRow1Back writes into row 1.
        /// </summary>
        private const string CardsJson = @"{
            ""merchants"": [ { ""merchant_id"": ""MT01"", ""key"": ""test-key"" } ],
            ""cards"": [ { ""card_no"": ""TC0001"", ""card_sn"": ""TSN1"", ""status"": ""1"", ""card_type"": ""1"", ""card_value"": ""100.00"", ""card_balance"": 100.00 } ] }";

        /// <summary>
        /// Field initializers run before the constructor body, so this snapshot is row 1 as it was
        /// before PutRow1Back overwrites it; an empty table means there was no row 1.
        /// </summary>
        private readonly DataTable saved = DbHelper.SelectAll("select NAME, APPKEY, URL, VAL1 from POS_INTERFACE where ID = :ID", new { ID = 1 });
        private readonly string url;
        public readonly CardServer Server;

        public CardServiceFixture()
        {
            // Port 0 lets the system pick a free port; the probe is stopped again so that the
            // HttpListener can bind the same port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            Server = new CardServer(url, CardsJson);
            Server.Start();
            PutRow1Back();
        }

        /// <summary>
        /// Single throws unless CardsJson holds exactly one card; the server thread changes this
        /// object in place, so a read after a call sees the new balance.
        /// </summary>
        public Card Card => Server.Cards.Single();

        /// <summary>
        /// replace into lets this run whether or not a row 1 already exists.
        /// </summary>
        public void PutRow1(string name, string appkey, string url, string merchantId)
        {
            DbHelper.InsertOrUpdateSqlWithTran("replace into POS_INTERFACE (ID, NAME, APPKEY, URL, VAL1) values (1, :NAME, :APPKEY, :URL, :VAL1)",
                new { NAME = name, APPKEY = appkey, URL = url, VAL1 = merchantId });
        }

        public void PutRow1Back()
        {
            PutRow1("test", "test-key", url, "MT01");
        }

        /// <summary>
        /// The listener stops first and the saved row is then written back; if there was no row 1
        /// at the start, the row pointing at the stopped server is left in place.
        /// </summary>
        public void Dispose()
        {
            Server.Stop();
            if (saved.Rows.Count > 0)
            {
                DataRow row = saved.Rows[0];
                PutRow1(DbUtils.GetString(row["NAME"]), DbUtils.GetString(row["APPKEY"]), DbUtils.GetString(row["URL"]), DbUtils.GetString(row["VAL1"]));
            }
        }
    }

    /// <summary>
    /// xUnit builds one CardServiceFixture for every class marked with this collection name and
    /// disposes it after the last of them.
    /// </summary>
    [CollectionDefinition("row1")]
    public class Row1Collection : ICollectionFixture<CardServiceFixture>
    {
    }

    /// <summary>
    /// QUERY, PAY and REFUND through PosProc.General against the card stand-in.
    /// </summary>
    [Collection("row1")]
    public class CardJobTests
    {
        private readonly CardServiceFixture fixture;

        /// <summary>
        /// xUnit passes in the shared collection fixture, not a fresh one.
        /// </summary>
        public CardJobTests(CardServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Guid is built from the order number, so two calls with the same order send the same
        /// Guid; TotalMoney is text in yuan, so "12.50" should move the balance by 12.50.
        /// </summary>
        private static object Trade(string tradeType, string order, string outtradeno, string money)
        {
            return new
            {
                TradeType = tradeType, OrderNo = order, Guid = "G" + order, Cardno = "TC0001", Card_sn = "TSN1",
                Fdbh = "S01", Sktno = "001234", Casherid = "CASHIER9", Jlbh = "J1", Outtradeno = outtradeno, TotalMoney = money
            };
        }

        /// <summary>
        /// Returns every payment row of an order; the tests count these to see how many rows a call
        /// wrote.
        /// </summary>
        private static DataTable Rows(string order)
        {
            return DbHelper.SelectAll("select JYTYPE, SKJE, SKTNO, KH, PARAM1 from ORDER_PAYMENT_DETAIL where ORDERNO = :ORDERNO", new { ORDERNO = order });
        }

        private static string NewOrder()
        {
            // C plus 32 hex digits gives 33 characters, so rows left by earlier runs against the
            // same database never share the order.
            return "C" + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void QueryAnswersTheCardBalance()
        {
            bool ok = PosProc.General(new { TradeType = "QUERY", Cardno = "TC0001", Card_sn = "TSN1" }, out object res, out MsgInfo msg);

            Assert.True(ok);
            R_Innner_Resp resp = (R_Innner_Resp)res;
            Assert.Equal("00", resp.ReturnCode);
            // Compared with the fixture's live card rather than 100.00, because pays and refunds
            // in other tests may already have moved the balance.
            Assert.Equal(fixture.Card.card_balance.ToString("0.00"), JsonValue(resp.Data, "card_balance"));
        }

        [Theory]
        [InlineData("PAY", "0", -1)]
        [InlineData("REFUND", "1", 1)]
        public void PayAndRefundMoveTheBalanceAndWriteOneRow(string tradeType, string jytype, int sign)
        {
            string order = NewOrder();
            // Read before the call because the balance is shared with the other tests.
            decimal before = fixture.Card.card_balance;

            bool ok = PosProc.General(Trade(tradeType, order, "T1", "12.50"), out object res, out MsgInfo msg);

            Assert.True(ok);
            Assert.Equal("00", ((R_Innner_Resp)res).ReturnCode);
            // With a balance of 100.00, a pay expects 87.50 and a refund expects 112.50.
            Assert.Equal(before + sign * 12.50m, fixture.Card.card_balance);
            DataRow row = Rows(order).Rows.Cast<DataRow>().Single();
            Assert.Equal(jytype, row["JYTYPE"]);
            // row["SKJE"] is an object, so this equals only when the reader boxes a decimal; 12.50
            // and 12.5 compare equal as decimals.
            Assert.Equal(12.50m, row["SKJE"]);
            // Sktno is sent as 001234, but only its first four characters are expected in SKTNO.
            Assert.Equal("0012", row["SKTNO"]);
            Assert.Equal("TC0001", row["KH"]);
            // PARAM1 is expected to hold the balance after the call as two-decimal text.
            Assert.Equal(fixture.Card.card_balance.ToString("0.00"), row["PARAM1"]);
        }

        [Theory]
        [InlineData("PAY")]
        [InlineData("REFUND")]
        public void APayOrRefundThatCannotBeWrittenIsNotReportedAsSuccess(string tradeType)
        {
            // ORDER_PAYMENT_DETAIL.ORDERNO holds 64 characters, so the card call succeeds and the row is refused.
            bool ok = PosProc.General(Trade(tradeType, NewOrder() + new string('9', 40), "T1", "1.00"), out object res, out MsgInfo msg);

            // 33 characters plus 40 nines is 73, over the 64 the column holds; the call is
            // expected to return false with code 01 and a message naming SavePayment_o2o.
            Assert.False(ok);
            Assert.Equal("01", ((R_Innner_Resp)res).ReturnCode);
            Assert.Contains("SavePayment_o2o", msg.msg);
        }

        [Fact]
        public void PayOverTheBalanceIsRefusedAndAPaySentTwiceWritesOneRow()
        {
            bool ok = PosProc.General(Trade("PAY", NewOrder(), "T1", "100000.00"), out object res, out MsgInfo msg);
            Assert.False(ok);
            Assert.Equal("01", ((R_Innner_Resp)res).ReturnCode);
            Assert.Contains("卡余额不足", msg.msg);

            string order = NewOrder();
            // The same order and Outtradeno go out twice; both calls are expected to succeed, yet
            // only one row should be written.
            Assert.True(PosProc.General(Trade("PAY", order, "T2", "1.00"), out res, out msg));
            Assert.True(PosProc.General(Trade("PAY", order, "T2", "1.00"), out res, out msg));
            Assert.Single(Rows(order).Rows.Cast<DataRow>());
        }

        [Fact]
        public void AMissingInterfaceRowGivesItsMessage()
        {
            DbHelper.InsertOrUpdateSqlWithTran("delete from POS_INTERFACE where ID = :ID", new { ID = 1 });
            try
            {
                bool ok = PosProc.General(new { TradeType = "QUERY", Cardno = "TC0001", Card_sn = "TSN1" }, out object res, out MsgInfo msg);
                Assert.False(ok);
                Assert.Equal("01", ((R_Innner_Resp)res).ReturnCode);
                Assert.Contains("此接口参数未定义", msg.msg);

                // A PAY is expected to stop on the missing row with the same message as the QUERY.
                ok = PosProc.General(Trade("PAY", NewOrder(), "T1", "1.00"), out res, out msg);
                Assert.False(ok);
                Assert.Contains("此接口参数未定义", msg.msg);
            }
            finally
            {
                fixture.PutRow1Back();
            }
        }

        private static string JsonValue(object data, string name)
        {
            // The cast requires resp.Data to be a parsed JObject; a name missing from it gives
            // null.
            return (string)((Newtonsoft.Json.Linq.JObject)data)[name];
        }
    }
}
