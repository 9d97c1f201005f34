namespace GardeLor.Data
{
    /// <summary>
    /// Card details are modelled here, but PosProc returns only data from this reply.
    /// </summary>
    public class R_CzkQuery: BaseResponse
    {
        public int code;// 返回码
        public string card_no;//卡号
        public string status;//卡当前状态
        public string card_type;//卡类型
        public string card_value;//有效100.00元金额
        public string card_balance;//卡当前余额
        public string last_use_time;//卡最近使用时间
        public string last_use_shop;//卡最近使用门店名称
    }

    
}
