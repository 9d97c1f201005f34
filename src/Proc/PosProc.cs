/*
 * Handles card trades for the service. General copies the incoming object into P_Innner_Request
 * through JSON and dispatches on TradeType. Query, pay and refund build a card-service request
 * with MakeRequest, copy it into the typed request, call PosBussiness, and wrap the outcome in
 * R_Innner_Resp. Pay and refund then record the trade through SavePaymentDetail. QUERYPAY only
 * reads the stored amounts. The returned bool matches the ReturnCode, and resObj stays null when
 * General rejects the input.
 */
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Common;
using GardeLor.Bussiness;
using GardeLor.Data;
using GardeLor.DBProc;
using GardeLor.InnerData;
using System;

namespace GardeLor.Proc
{
    public class PosProc
    {
        /// <summary>
        /// 正o2o交易
        /// </summary>
        public static bool General(object reqObj,out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            //转为针对此接口入参对象数据结构
            P_Innner_Request _Innner_Request = null;
            try
            {
                // A conversion exception becomes E2001 with resObj left null.
                _Innner_Request = JsonHelper.FromJson<P_Innner_Request>(JsonHelper.ToJson(reqObj));
            }
            catch (Exception e)
            {
                msgInfo = ErrorMsg.E2001("入参转化失败");
                return false;
            }

            //先确定交易类型
            string tradeType = _Innner_Request.TradeType;
            // Rejecting null here matters, because MakeRequest later calls TradeType.Equals
            // without a null check.
            if (string.IsNullOrEmpty(tradeType))
            {
                msgInfo = ErrorMsg.E2001("交易类型错误");
                return false;
            }

            //1、调用储值卡查询接口
            if (tradeType.Equals(CommonData.INTERFACE_QUERY))
            {
                return Func_Query(_Innner_Request,out resObj, out msgInfo);
            }
            else if (tradeType.Equals(CommonData.INTERFACE_PAY))
            {
                return Func_Pay(_Innner_Request, out resObj, out msgInfo);
            }
            else if (tradeType.Equals(CommonData.INTERFACE_REFUND))
            {
                return Func_Refund(_Innner_Request, out resObj, out msgInfo);
            }
            else if (tradeType.Equals(CommonData.INTERFACE_QUERYPAY))
            {
                // Only the order number is passed on; the other request fields are not used for
                // this type.
                return Func_QueryPay(_Innner_Request.OrderNo, out resObj, out msgInfo);
            }
            else
            {
                // Matching is exact and case-sensitive, so "pay" ends up here.
                msgInfo = ErrorMsg.E2001("不支持此交易类型");
                return false;
            }
        }

        public static bool Func_Query(P_Innner_Request innerReqObj,out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            //转为针对此接口请求数据的结构
            P_CzkQuery _P_CzkQuery;

            // MakeRequest branches on TradeType, which General has already matched to QUERY.
            // reqObj is therefore a P_CzkQuery carrying the card number and sn.
            object reqObj = null;
            //转为针对此接口请求数据的结构
            MakeRequest(innerReqObj, out reqObj, out msgInfo);

            try
            {
                // reqObj is copied through JSON, so fields without a JSON mapping are not carried
                // over.
                _P_CzkQuery = JsonHelper.FromJson<P_CzkQuery>(JsonHelper.ToJson(reqObj));
            }
            catch (Exception e)
            {
                msgInfo = ErrorMsg.E2001("入参转化失败");
                return false;
            }

            R_CzkQuery _R_CzkQuery;
            //调用查询接口
            bool bResult = PosBussiness.QueryInfo(_P_CzkQuery,out _R_CzkQuery, out msgInfo);

            
            //区分成功或失败
            R_Innner_Resp _R_INNER_RESP = new R_Innner_Resp();
            if (bResult)
            {
                _R_INNER_RESP.ReturnCode = "00";
                _R_INNER_RESP.ReturnMsg = "储值卡查询成功";
                // The data member of the card reply is passed through unchanged.
                _R_INNER_RESP.Data = _R_CzkQuery.data;
            }
            else
            {
                _R_INNER_RESP.ReturnCode = "01";
                // msgInfo comes from QueryInfo on failure.
                _R_INNER_RESP.ReturnMsg = "储值卡查询失败:" + msgInfo.msg;
            }


            resObj = _R_INNER_RESP;
            return bResult;

        }

        /// <summary>
        /// Runs the card payment, then writes the local detail row only if the card service
        /// accepted it.
        /// </summary>
        public static bool Func_Pay(P_Innner_Request innerReqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            //转为针对此接口请求数据的结构
            P_CzkPay _P_CzkPay;

            object reqObj = null;
            //转为针对此接口请求数据的结构
            MakeRequest(innerReqObj, out reqObj, out msgInfo);

            try
            {
                // Gives the typed P_CzkPay that SavePaymentDetail later reads for order, till,
                // amount and transaction fields.
                _P_CzkPay = JsonHelper.FromJson<P_CzkPay>(JsonHelper.ToJson(reqObj));
            }
            catch (Exception e)
            {
                msgInfo = ErrorMsg.E2001("入参转化失败");
                return false;
            }

            bool bResult = false;
            R_CzkPay _R_CzkPay;
            bResult = PosBussiness.CZKPay(_P_CzkPay, out _R_CzkPay, out msgInfo);
            //区分成功或失败
            R_Innner_Resp _R_INNER_RESP = new R_Innner_Resp();
            if (bResult)
            {
                _R_INNER_RESP.ReturnCode = "00";
                _R_INNER_RESP.ReturnMsg = "储值卡消费成功";
                _R_INNER_RESP.Data = _R_CzkPay.data;
                // A failed local write does not undo the card charge, but the call then reports
                // failure, with the card's reply still in Data and the reason in msgInfo.
                try
                {
                    // TradeType here is "PAY", which SavePaymentDetail stores as JYTYPE "0". Its
                    // out msgInfo replaces the one from CZKPay and is null on success.
                    bResult = PosDBProc.SavePaymentDetail(innerReqObj.TradeType, _P_CzkPay, _R_CzkPay.data, out msgInfo);
                }
                catch(Exception e)
                {
                    bResult = false;
                    msgInfo = ErrorMsg.E2001("写表失败：" + e.Message);
                    LogHelper.Info("写表失败："+e.Message,"");
                }
                // From here bResult reflects the write. A repeated call for the same order and
                // Transaction_id counts as success without adding a row.
                if (!bResult)
                {
                    _R_INNER_RESP.ReturnCode = "01";
                    _R_INNER_RESP.ReturnMsg = "储值卡消费成功,写表失败";
                }
            }
            else
            {
                // Data stays null, and msgInfo is whatever CZKPay returned; nothing is written.
                _R_INNER_RESP.ReturnCode = "01";
                _R_INNER_RESP.ReturnMsg = "储值卡消费失败";
            }

            resObj = _R_INNER_RESP;
            return bResult;

        }

        /// <summary>
        /// Same flow as Func_Pay, but it calls CZKRefund and sends TotalMoney as Refund_amount.
        /// </summary>
        public static bool Func_Refund(P_Innner_Request innerReqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            //转为针对此接口请求数据的结构
            P_CzkPay _P_CzkPay;

            object reqObj = null;
            //转为针对此接口请求数据的结构
            MakeRequest(innerReqObj, out reqObj, out msgInfo);

            try
            {
                _P_CzkPay = JsonHelper.FromJson<P_CzkPay>(JsonHelper.ToJson(reqObj));
            }
            catch (Exception e)
            {
                msgInfo = ErrorMsg.E2001("入参转化失败");
                return false;
            }

            bool bResult = false;
            R_CzkPay _R_CzkPay;
            bResult = PosBussiness.CZKRefund(_P_CzkPay, out _R_CzkPay, out msgInfo);

            //区分成功或失败
            R_Innner_Resp _R_INNER_RESP = new R_Innner_Resp();
            if (bResult)
            {
                _R_INNER_RESP.ReturnCode = "00";
                _R_INNER_RESP.ReturnMsg = "储值卡退款成功";
                _R_INNER_RESP.Data = _R_CzkPay.data;
                try
                {
                    // The row is stored as JYTYPE "1", which the first sum in GetPaymentDetail
                    // leaves out.
                    bResult = PosDBProc.SavePaymentDetail(innerReqObj.TradeType, _P_CzkPay, _R_CzkPay.data, out msgInfo);
                }
                catch (Exception e)
                {
                    bResult = false;
                    msgInfo = ErrorMsg.E2001("写表失败：" + e.Message);
                    LogHelper.Info("写表失败：" + e.Message, "");
                }
                if (!bResult)
                {
                    _R_INNER_RESP.ReturnCode = "01";
                    _R_INNER_RESP.ReturnMsg = "储值卡退款成功,写表失败";
                }
            }
            else
            {
                _R_INNER_RESP.ReturnCode = "01";
                _R_INNER_RESP.ReturnMsg = "储值卡退款失败";
            }

            resObj = _R_INNER_RESP;
            return bResult;

        }

        /// <summary>
        /// Returns the summed amount recorded for OrderNo. The reason text from GetPaymentDetail is
        /// not passed out, and msgInfo stays null in every outcome.
        /// </summary>
        public static bool Func_QueryPay(string OrderNo , out object resObj, out MsgInfo msgInfo)
        {
            msgInfo = null;
            bool bResult = false;
            string msg = "";
            int oldOrderPayMoney = 0;
            resObj = null;
            //调用取原支付方式方式金额方法
            try
            {
                // An exception leaves bResult false, so the caller sees "01" and the exception
                // text goes only to the log.
                bResult = PosDBProc.GetPaymentDetail(OrderNo, out oldOrderPayMoney, out msg);
            }
            catch (Exception e)
            {
                LogHelper.Info("取储值卡交易金额失败：" + e.Message, "");
            }
            //区分成功或失败
            R_Innner_Resp _R_INNER_RESP = new R_Innner_Resp();
            if (bResult)
            {
                _R_INNER_RESP.ReturnCode = "00";
                _R_INNER_RESP.ReturnMsg = "储值卡查询原单成功";
                // Data holds the boxed int from DbUtils.GetMoney.
                _R_INNER_RESP.Data = oldOrderPayMoney;                
            }
            else
            {
                _R_INNER_RESP.ReturnCode = "01";
                _R_INNER_RESP.ReturnMsg = "储值卡查询原单失败";
            }
            resObj = _R_INNER_RESP;
            return bResult;
        }

        /// <summary>
        /// 转化为储值卡支付请求数据结构
        /// </summary>
        /// <param name="reqObj"></param>
        /// <param name="req"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        private static bool MakeRequest(P_Innner_Request reqObj, out object req, out MsgInfo msgInfo)
        {
            // The result is always true. A trade type outside the three branches leaves req null.
            req = null;
            msgInfo = null;
            
            // Relies on General having rejected a null TradeType.
            if (reqObj.TradeType.Equals(CommonData.INTERFACE_QUERY ))
            {
                req = new P_CzkQuery();
                ((P_CzkQuery)req).interfaceId = "1";
                ((P_CzkQuery)req).Card_no = reqObj.Cardno;
                ((P_CzkQuery)req).Card_sn = reqObj.Card_sn;
            }
            else if (reqObj.TradeType.Equals(CommonData.INTERFACE_PAY))
            {
                // Every branch sets interfaceId to "1".
                req = new P_CzkPay();
                ((P_CzkPay)req).interfaceId = "1";
                ((P_CzkPay)req).Card_no = reqObj.Cardno;
                ((P_CzkPay)req).Card_sn = reqObj.Card_sn;
                ((P_CzkPay)req).Shop_id = reqObj.Fdbh;
                // Cash_id is capped at 4 characters and Cashier_no at 5. For example, Sktno
                // "001234" becomes "0012". A null Sktno or Casherid is passed on as null.
                if(reqObj.Sktno?.Length>4)
                {
                    ((P_CzkPay)req).Cash_id = reqObj.Sktno.Substring(0, 4);
                }
                else
                {
                    ((P_CzkPay)req).Cash_id = reqObj.Sktno;
                }
                if (reqObj.Casherid?.Length > 5)
                {
                    ((P_CzkPay)req).Cashier_no = reqObj.Casherid.Substring(0, 5);
                }
                else
                {
                    ((P_CzkPay)req).Cashier_no = reqObj.Casherid;
                }
                ((P_CzkPay)req).Transaction_tick = reqObj.Jlbh;
                ((P_CzkPay)req).Transaction_id = reqObj.Outtradeno;
                ((P_CzkPay)req).Payment_amount = reqObj.TotalMoney;
                ((P_CzkPay)req).OrderNo = reqObj.OrderNo;
                ((P_CzkPay)req).Guid = reqObj.Guid;
            }
            else if (reqObj.TradeType.Equals(CommonData.INTERFACE_REFUND))
            {
                // The only difference from the PAY branch is the target field: TotalMoney goes to
                // Refund_amount, which SavePaymentDetail reads for REFUND.
                req = new P_CzkPay();
                ((P_CzkPay)req).interfaceId = "1";
                ((P_CzkPay)req).Card_no = reqObj.Cardno;
                ((P_CzkPay)req).Card_sn = reqObj.Card_sn;
                ((P_CzkPay)req).Shop_id = reqObj.Fdbh;
                if (reqObj.Sktno?.Length > 4)
                {
                    ((P_CzkPay)req).Cash_id = reqObj.Sktno.Substring(0, 4);
                }
                else
                {
                    ((P_CzkPay)req).Cash_id = reqObj.Sktno;
                }
                // Same cap as in the PAY branch; for example, Casherid "1234567" is sent as
                // "12345".
                if (reqObj.Casherid?.Length > 5)
                {
                    ((P_CzkPay)req).Cashier_no = reqObj.Casherid.Substring(0, 5);
                }
                else
                {
                    ((P_CzkPay)req).Cashier_no = reqObj.Casherid;
                }
                ((P_CzkPay)req).Transaction_tick = reqObj.Jlbh;
                ((P_CzkPay)req).Transaction_id = reqObj.Outtradeno;
                ((P_CzkPay)req).Refund_amount = reqObj.TotalMoney;
                ((P_CzkPay)req).OrderNo = reqObj.OrderNo;
                ((P_CzkPay)req).Guid = reqObj.Guid;
            }
        
            return true;
        }

        /// <summary>
        /// 转化为储值卡支付响应数据结构
        /// </summary>
        /// <param name="_Innner_Request"></param>
        /// <param name="resObj"></param>
        /// <param name="_Innner_Resp"></param>
        /// <param name="msgInfo"></param>
        /// <returns></returns>
        private static bool MakeResponse(P_Innner_Request _Innner_Request, object resObj, out R_Innner_Resp _Innner_Resp, out MsgInfo msgInfo)
        {
            msgInfo = null;
            _Innner_Resp = new R_Innner_Resp();
            return true;
        }
    }
}
