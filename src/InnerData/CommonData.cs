/*
 * Holds the trade-type strings that PosProc.General compares against, using case-sensitive Equals.
 * It also maps ChannelType values to channel names.
 */
namespace GardeLor.InnerData
{
    /// <summary>
    /// //交易类型
    /// </summary>
    public class CommonData
    {
        public const string TRADETYPE_SALE = "SALE";//消费
        public const string TRADETYPE_QUERY = "SALEQUERY";//消费查询
        public const string TRADETYPE_REFUND = "REFUND";//退货
        public const string TRADETYPE_REFUNDQUERY = "REFUNDQUERY";//退货查询
        //接口名称
        public const string INTERFACE_QUERY = "QUERY";//查询
        /// <summary>
        /// SavePaymentDetail stores this type as JYTYPE "0".
        /// </summary>
        public const string INTERFACE_PAY = "PAY";//支付
        /// <summary>
        /// This has the same text as TRADETYPE_REFUND.
        /// </summary>
        public const string INTERFACE_REFUND = "REFUND";//退款
        /// <summary>
        /// Routes to Func_QueryPay, which reads stored rows and makes no card call.
        /// </summary>
        public const string INTERFACE_QUERYPAY = "QUERYPAY";//查询支付金额

        /// <summary>
        /// Maps each listed ChannelType to a fixed name; any other value gives an empty string.
        /// </summary>
        public static string GetChannelType(ChannelType channelType)
        {
            switch (channelType)
            {
                case ChannelType.CT_BANK:
                    return "BANK";
                case ChannelType.CT_WX:
                    return "WECHAT";
                case ChannelType.CT_ZFB:
                    return "ALIPAY";
                case ChannelType.CT_YLEWM:
                    return "YLEWM";
                case ChannelType.CT_OTHERS:
                    return "OTHER";
                default:
                    return "";
            }
        }
    }
}
