/*
 * Holds the card fields shared by the card-service requests, each mapped to a lowercase JSON name.
 * interfaceId is a public field set to "1" by PosProc.MakeRequest.
 */
using Newtonsoft.Json;

namespace GardeLor.Data
{
    public class BaseRequest
    {
        /// <summary>
        /// Carries no JsonProperty attribute, unlike the four properties below.
        /// </summary>
        public string interfaceId;//接口标识(0-储值卡获取授权信息  1-未授权查询储值卡信息 2-未授权储值卡收款  3-已授权储值卡退款  4-已授权获取储值卡收款码  5已授权查询收款码状态  6-查询已授权储值卡信息)
        private string card_no;//卡号
        private string card_sn;//卡sn号
        private string merchant_id;//商户标识
        private string sign;//请求签名

        [JsonProperty(PropertyName = "card_no")]
        public string Card_no { get => card_no; set => card_no = value; }
        [JsonProperty(PropertyName = "card_sn")]
        public string Card_sn { get => card_sn; set => card_sn = value; }
        [JsonProperty(PropertyName = "merchant_id")]
        public string Merchant_id { get => merchant_id; set => merchant_id = value; }
        [JsonProperty(PropertyName = "sign")]
        public string Sign { get => sign; set => sign = value; }
       

    }
}
