#define TEST
#undef TEST


namespace GardeLor.InnerData
{
    /// <summary>
    /// 平台支付类型 常量
    /// </summary>
    public enum ChannelType
    {
        /// <summary>
        /// 微信
        /// </summary>
        [System.ComponentModel.Description("WECHAT")]
        CT_WX = 1,
        /// <summary>
        /// 支付宝
        /// </summary>
        [System.ComponentModel.Description("ALIPAY")]
        CT_ZFB = 2,
        /// <summary>
        /// 银联扫码
        /// </summary>
        [System.ComponentModel.Description("YLEWM")]
        CT_YLEWM = 3,
        /// <summary>
        /// 银行卡
        /// </summary>
        [System.ComponentModel.Description("BANK")]
        CT_BANK = 4,
        /// <summary>
        /// 其他
        /// </summary>
        [System.ComponentModel.Description("OTHER")]
        CT_OTHERS = 5,
    }
    /// <summary>
    /// 交易状态 常量
    /// </summary>
    public enum TradeStatus
    {
        /// <summary>
        /// 失败
        /// </summary>
        TS_FAILED = 0,
        /// <summary>
        /// 成功
        /// </summary>
        TS_SUCCESS = 1,
        /// <summary>
        /// 不明确，需查单
        /// </summary>
        TS_NEEDQUERY = 2,
        /// <summary>
        /// 未知状态
        /// </summary>
        TS_UNKNOWN = 3
    }
}
