/*
 * Reads interface settings from POS_INTERFACE, records stored-value card payments and refunds in
 * ORDER_PAYMENT_DETAIL, and adds up the amounts recorded for an order. Each method builds its SQL
 * with named bind parameters taken from an anonymous object and runs it through DbHelper.
 * SavePaymentDetail is the writer: PosProc calls it only after the card service has accepted a
 * payment or refund. GetPaymentDetail reads those rows back for the QUERYPAY trade type and counts
 * payments (JYTYPE 0) first. Failures return false with a reason: a string msg in two methods and
 * a MsgInfo in SavePaymentDetail.
 */
using System;
using System.Data;
using System.Text;
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using GardeLor.Data;
using GardeLor.InnerData;

namespace GardeLor.DBProc
{
    /// <summary>
    /// 获取相关数据
    /// </summary>
    public class PosDBProc
    {
        /// <summary>
        /// 取参数
        /// </summary>
        /// <param name="id"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool GetInterfaceParam(string id, out InterfaceParam res, out string msg)
        {
            msg = string.Empty;
            res = null;
            // id must be an integer string. int.Parse runs before the try, so a null or
            // non-numeric id throws to the caller instead of filling msg.
            int iid = int.Parse(id);
            StringBuilder sql = new StringBuilder();
            try
            {
                dynamic param = new
                {
                    ID = iid
                };
                sql.Append("select ID,NAME,APPKEY,APPSECRET,URL,VAL1,VAL2,VAL3,VAL4 from POS_INTERFACE WHERE ID= :ID ");
                DataTable dt = DbHelper.SelectAll(sql.ToString(), param);
                // Only the first returned row is read. Id is taken from the parsed argument, not
                // from the row.
                if (dt != null && dt.Rows.Count > 0)
                {
                    res = new InterfaceParam();
                    res.Id = iid;
                    res.Name = DbUtils.GetString(dt.Rows[0]["NAME"]);
                    res.Url = DbUtils.GetString(dt.Rows[0]["URL"]);
                    res.Appkey = DbUtils.GetString(dt.Rows[0]["APPKEY"]);
                    res.Appsecret = DbUtils.GetString(dt.Rows[0]["APPSECRET"]);
                    res.Val1 = DbUtils.GetString(dt.Rows[0]["VAL1"]);
                    res.Val2 = DbUtils.GetString(dt.Rows[0]["VAL2"]);
                    res.Val3 = DbUtils.GetString(dt.Rows[0]["VAL3"]);
                    res.Val4 = DbUtils.GetString(dt.Rows[0]["VAL4"]);
                }
                else
                {
                    // When no row matches, res stays null and the call returns false.
                    msg = "此接口参数未定义";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                msg = "查询接口参数异常:" + e.Message;
                LogHelper.Info(msg + ":" + e.Message, "");
                return false;

            }

        }

        /// <summary>
        /// 保存订单支付明细
        /// </summary>
        /// <param name="tradeType"></param>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        public static bool SavePaymentDetail(string tradeType, P_CzkPay request ,object response, out MsgInfo msgInfo)
        {
            msgInfo = null;
            // The card number and balance are pulled from the card reply by a JSON round trip into
            // CzkPayInfo. This runs outside the try, so its exceptions reach the caller; PosProc
            // wraps each call in try/catch.
            CzkPayInfo czkPayInfo = JsonHelper.FromJson<CzkPayInfo>(JsonHelper.ToJson( response));
            string tran_amount = "";
            // PAY is stored as JYTYPE "0" with Payment_amount, and REFUND as "1" with
            // Refund_amount. Any other type returns true, leaves msgInfo null and writes nothing.
            if (tradeType.Equals(CommonData.INTERFACE_PAY))
            {
                tradeType = "0";
                tran_amount = request.Payment_amount;
            }
            else if (tradeType.Equals(CommonData.INTERFACE_REFUND))
            {
                tradeType = "1";
                tran_amount = request.Refund_amount;
            }
            else
            {
                return true;
            }
            StringBuilder sql = new StringBuilder();
            try
            {
                int isn = 0;
                dynamic param = new
                {                    
                    ORDERNO = request.OrderNo
                    , STATUS = 1
                    , SHDDH = request.Transaction_id
                };
                sql.Length = 0;
                // Makes repeated calls harmless. For example, a second call for order A with
                // Transaction_id T finds a count of 1 and returns true without inserting.
                sql.Append("select Count(*) SL from ORDER_PAYMENT_DETAIL where ORDERNO =:ORDERNO AND SHDDH=:SHDDH AND STATUS=:STATUS");
                DataTable dt = DbHelper.SelectAll(sql.ToString(), param);
                if (dt != null && dt.Rows.Count > 0)
                {
                    isn = DbUtils.GetInt(dt.Rows[0]["SL"]);
                }
                if (isn > 0)
                {
                    return true;
                }
                // ORDERNO1 binds the same order number a second time for the INX subquery. SKFS
                // "3" and LX 12 are fixed for every row, and JYSJ is local server time.
                dynamic param2 = new
                {
                    ORDERNO = request.OrderNo,
                    ORDERNO1 = request.OrderNo,
                    SKFS = "3",
                    SKTNO = request.Cash_id,
                    JLBH = request.Transaction_tick,
                    JYSJ = DateTime.Now,
                    LX = 12,
                    JYTYPE = tradeType,
                    SKJE = tran_amount,
                    YHJE = 0,
                    YHJE_SHOP = 0,
                    SHDDH = request.Transaction_id,
                    WBDDH = "",
                    KH = czkPayInfo.card_no,
                    STATUS = 1,
                    GUID = request.Guid,
                    PARAM1 = czkPayInfo.card_balance,
                    PARAM2 = ""
                };
                sql.Length = 0;
                sql.Append("insert into ORDER_PAYMENT_DETAIL(ORDERNO,INX,SKFS,SKTNO,JLBH,JYSJ,LX,JYTYPE,SKJE,YHJE,YHJE_SHOP,SHDDH,WBDDH,KH,STATUS,GUID,PARAM1,PARAM2)");
                // INX numbers the rows within one order. The first row gets NVL(NULL,0)+1 = 1, and
                // an order that already has INX 1 and 2 gets 3.
                sql.Append("values (:ORDERNO,(SELECT NVL(MAX(INX),0)+1 FROM ORDER_PAYMENT_DETAIL WHERE ORDERNO=:ORDERNO1),:SKFS,:SKTNO,:JLBH,:JYSJ,:LX,:JYTYPE,:SKJE,:YHJE,:YHJE_SHOP,:SHDDH,:WBDDH,:KH,:STATUS,:GUID,:PARAM1,:PARAM2)");

                // Success means exactly one affected row. Any other count fails with E2001.
                if (DbHelper.InsertOrUpdateSqlWithTran(sql.ToString(), param2) != 1)
                {
                    msgInfo = ErrorMsg.E2001("SavePayment_o2o", "SavePayment_o2o保存失败！", TipsMsg.GetTipInfo("20042"));
                    return false;
                }
            }
            catch (Exception e)
            {
                msgInfo = ErrorMsg.E1002("SavePayment_o2o", "", e, TipsMsg.GetTipInfo("20042"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// 取原支付方式
        /// </summary>
        /// <param name="oldOrderNo"></param>
        /// <param name="payMoney"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool GetPaymentDetail(string oldOrderNo,out int payMoney, out string msg)
        {
            msg = string.Empty;
            payMoney = 0;
            DataTable dt = null;
            StringBuilder sql = new StringBuilder();
            try
            {
                dynamic param = new
                {
                    ORDERNO = oldOrderNo
                };
                // JYTYPE 0 selects only the rows SavePaymentDetail stored for PAY, so refund rows
                // (1) are left out of this sum.
                sql.Append("SELECT SUM(SKJE) SKJE FROM ORDER_PAYMENT_DETAIL WHERE ORDERNO = :ORDERNO AND JYTYPE = 0");
                dt = DbHelper.SelectAll(sql.ToString(), param);
                if (dt != null && dt.Rows.Count > 0)
                {
                    payMoney = DbUtils.GetMoney( dt.Rows[0]["SKJE"]);
                }
                else
                {
                     // The fallback drops the JYTYPE filter and sums every row of the order.
                     sql.Length = 0;
                    sql.Append("SELECT SUM(SKJE) SKJE FROM ORDER_PAYMENT_DETAIL WHERE ORDERNO = :ORDERNO ");
                    dt = DbHelper.SelectAll(sql.ToString(), param);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        payMoney = DbUtils.GetMoney(dt.Rows[0]["SKJE"]);
                    }
                    else
                    {
                        // Returns false with msg still empty, so callers see no reason text.
                        return false;
                    }                 
                }
                return true;
            }
            catch (Exception e)
            {
                msg = "查询原支付方式异常:" + e.Message;
                LogHelper.Info(msg + ":" + e.Message, "");
                return false;

            }

        }



    }
}
