/*
 * Defines the payment/refund request sent to the card service, its reply, and the card details
 * read back from that reply. P_CzkPay adds order, till and amount fields to BaseRequest's card
 * fields. PosProc.MakeRequest fills it, and SavePaymentDetail reads it back to build the detail
 * row.
 */
using Newtonsoft.Json;

namespace GardeLor.Data
{
    public class P_CzkPay:BaseRequest
    {
        private string orderNo;//订单号
        private string shop_id;//门店唯一ID
        private string cash_id;//收银机编号
        private string cashier_no;//收银员ID
        private string transaction_tick;//交易流水号
        /// <summary>
        /// Stored as SHDDH and used with the order number to detect duplicate detail rows.
        /// </summary>
        private string transaction_id;//交易定制编号
        /// <summary>
        /// Set only for PAY and stored as SKJE. Amounts are kept as strings throughout.
        /// </summary>
        private string payment_amount;//付款金额
        private string certificate;//授权后金额的加密数据
        /// <summary>
        /// Set only for REFUND, from the same TotalMoney that PAY uses.
        /// </summary>
        private string refund_amount;//退款金额
        private string guid;

        [JsonProperty(PropertyName = "shop_id")]
        public string Shop_id { get => shop_id; set => shop_id = value; }
        [JsonProperty(PropertyName = "cash_id")]
        public string Cash_id { get => cash_id; set => cash_id = value; }
        [JsonProperty(PropertyName = "cashier_no")]
        public string Cashier_no { get => cashier_no; set => cashier_no = value; }
        [JsonProperty(PropertyName = "transaction_tick")]
        public string Transaction_tick { get => transaction_tick; set => transaction_tick = value; }
        [JsonProperty(PropertyName = "transaction_id")]
        public string Transaction_id { get => transaction_id; set => transaction_id = value; }
        [JsonProperty(PropertyName = "payment_amount")]
        public string Payment_amount { get => payment_amount; set => payment_amount = value; }
        [JsonProperty(PropertyName = "certificate")]
        public string Certificate { get => certificate; set => certificate = value; }
        [JsonProperty(PropertyName = "refund_amount")]
        public string Refund_amount { get => refund_amount; set => refund_amount = value; }
        [JsonProperty(PropertyName = "orderNo")]
        public string OrderNo { get => orderNo; set => orderNo = value; }
        [JsonProperty(PropertyName = "guid")]
        public string Guid { get => guid; set => guid = value; }
    }

    public class R_CzkPay:BaseResponse
    {
        public int code;
    }

    /// <summary>
    /// SavePaymentDetail stores card_no as KH and card_balance as PARAM1.
    /// </summary>
    public class CzkPayInfo
    {

        public string card_no;//卡号
        public string card_balance;//卡当前余额
    }
}
