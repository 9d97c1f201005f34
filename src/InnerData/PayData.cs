/*
 * Defines the service's own request and reply. PosProc.General fills P_Innner_Request by a JSON
 * copy of the caller's object and maps its fields onto the card-service requests. Every PosProc
 * handler returns an R_Innner_Resp, where ReturnCode "00" means success and "01" means failure.
 * Data holds the card reply's data or, for QUERYPAY, the summed amount.
 */
namespace GardeLor.InnerData
{
    public class P_Innner_Request
    {
        private string orderNo;//订单号
        private string guid;//订单内码
        /// <summary>
        /// Chooses the handler in General. It must be QUERY, PAY, REFUND or QUERYPAY.
        /// </summary>
        private string tradeType;//消费类型
        private string fdbh;//门店编号
        /// <summary>
        /// Cut to its first 4 characters when sent as Cash_id.
        /// </summary>
        private string sktno;//收款机号
        private string jlbh;//交易流水
        /// <summary>
        /// Cut to its first 5 characters when sent as Cashier_no.
        /// </summary>
        private string casherid;//收银员编号
        private string outtradeno;//交易编号
        /// <summary>
        /// Sent as Payment_amount for PAY and as Refund_amount for REFUND.
        /// </summary>
        private string totalMoney;//交易金额

        public string OrderNo
        {
            get
            {
                return orderNo;
            }
            set
            {
                orderNo = value;
            }
        }

        public string TradeType
        {
            get
            {
                return tradeType;
            }
            set
            {
                tradeType = value;
            }
        }

        public string Sktno
        {
            get
            {
                return sktno;
            }
            set
            {
                sktno = value;
            }
        }

        public string Jlbh
        {
            get
            {
                return jlbh;
            }
            set
            {
                jlbh = value;
            }
        }

        public string Cardno { get => cardno; set => cardno = value; }
        public string Card_sn { get => card_sn; set => card_sn = value; }
        public string Fdbh { get => fdbh; set => fdbh = value; }
        public string Casherid { get => casherid; set => casherid = value; }
        public string Outtradeno { get => outtradeno; set => outtradeno = value; }
        public string TotalMoney { get => totalMoney; set => totalMoney = value; }
        public string Guid { get => guid; set => guid = value; }

        private string cardno;//卡号
        private string card_sn;//卡芯片号


    }

    /// <summary>
    /// Data stays null on the failure paths of the card handlers.
    /// </summary>
    public class R_Innner_Resp
    {
        /// <summary>
        /// 返回码
        /// </summary>
        private string returnCode;

        /// <summary>
        /// 返回信息
        /// </summary>
        private string returnMsg;

        /// <summary>
        /// 返回数据
        /// </summary>
        private object data;

        public string ReturnCode { get => returnCode; set => returnCode = value; }
        public string ReturnMsg { get => returnMsg; set => returnMsg = value; }
        public object Data { get => data; set => data = value; }

    }

  




}
