/*
 * Calls PosProc.General for jobs that touch only the database, and checks the CommonData and
 * WebUtils helpers directly, with no card service. The QUERYPAY test writes its own rows under a
 * fresh order number, so data from other tests can't change its sum.
 */
using System;
using System.Collections.Generic;
using CommonService.PubData;
using CommonService.Utils.Db;
using GardeLor.InnerData;
using GardeLor.Proc;
using GardeLor.Utils;
using Xunit;

namespace GardeLor.Tests
{
    /// <summary>
    /// The jobs that need no card service.
    /// </summary>
    public class LocalJobTests
    {
        [Fact]
        public void QueryPaySumsThePaysOfTheOrderInFen()
        {
            string order = "QP" + Guid.NewGuid().ToString("N");
            string sql = "insert into ORDER_PAYMENT_DETAIL (ORDERNO, INX, JYTYPE, SKJE, STATUS) values (:ORDERNO, :INX, :JYTYPE, :SKJE, 1)";
            DbHelper.InsertOrUpdateSqlWithTran(sql, new { ORDERNO = order, INX = 1, JYTYPE = "0", SKJE = 12.50m });
            DbHelper.InsertOrUpdateSqlWithTran(sql, new { ORDERNO = order, INX = 2, JYTYPE = "0", SKJE = 3.20m });
            DbHelper.InsertOrUpdateSqlWithTran(sql, new { ORDERNO = order, INX = 3, JYTYPE = "1", SKJE = 5.00m });

            bool ok = PosProc.General(new { TradeType = "QUERYPAY", OrderNo = order }, out object res, out MsgInfo msg);

            Assert.True(ok);
            Assert.Equal("00", ((R_Innner_Resp)res).ReturnCode);
            Assert.Equal(1570, ((R_Innner_Resp)res).Data);
        }

        /// <summary>
        /// An empty TradeType and an unknown one give different messages, and each is compared in
        /// full.
        /// </summary>
        [Theory]
        [InlineData("", "交易类型错误")]
        [InlineData("SALE", "不支持此交易类型")]
        public void AnEmptyOrUnknownTradeTypeIsRefused(string tradeType, string expected)
        {
            bool ok = PosProc.General(new { TradeType = tradeType, OrderNo = "X" }, out object res, out MsgInfo msg);

            Assert.False(ok);
            Assert.Equal(expected, msg.msg);
        }

        [Fact]
        public void ChannelTypesMapToTheirWireNames()
        {
            // Each channel enum value is expected to map to a fixed wire name.
            Assert.Equal("WECHAT", CommonData.GetChannelType(ChannelType.CT_WX));
            Assert.Equal("YLEWM", CommonData.GetChannelType(ChannelType.CT_YLEWM));
        }

        [Fact]
        public void LinkStringJoinsPairsInKeyOrder()
        {
            // The SortedDictionary orders its own keys, so b, added first, still comes out after
            // a; an empty map gives an empty string.
            Assert.Equal("a=1&b=2", WebUtils.CreateLinkString(new SortedDictionary<string, string> { { "b", "2" }, { "a", "1" } }));
            Assert.Equal("", WebUtils.CreateLinkString(new SortedDictionary<string, string>()));
        }
    }
}
