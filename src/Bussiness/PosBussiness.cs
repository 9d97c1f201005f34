/*
 * Calls a card payment service over HTTP JSON for certificate fetch, card query, payment and
 * refund. Each call builds a parameter map, signs it with HMAC-SHA256 and posts the request
 * serialized to JSON. Query, pay and refund first load the merchant id, app key and base URL
 * through PosDBProc.GetInterfaceParam, then post to that base URL with "query", "pay" or "refund"
 * appended. Pay and refund first call GetCertificate against the base URL plus "cert", then put
 * the returned certificate into the signed parameters. Every method returns false with msg set on
 * failure.
 */
#define TEST
#undef TEST

using CommonService.PubData;
using CommonService.Thirdpart.Manage;
using CommonService.Utils.Common;
using GardeLor.Data;
using GardeLor.DBProc;
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Text;

namespace GardeLor.Bussiness
{
    /// <summary>
    /// PosBussiness 类
    /// </summary>
    public class PosBussiness
    {
        /// <summary>
        /// 商户上海长宜大益成长卡获取证书
        /// </summary>
        public static bool GetCertificate(P_GetCertificate req, out R_GetCertificate res, out MsgInfo msg)
        {
            msg = null;
            res = null;
            SortedDictionary<string, string> sParams = new SortedDictionary<string, string>();
            sParams.Add("merchant_id", req.merchant_id);
            // The signature covers only merchant_id, keyed with the caller-supplied secret.
            string Sign = PosBussiness.Encrypt_hmacsha256(MakeRequestString(sParams), req.secret);
            req.sign = Sign;

            // Leaves secret and url out of the posted body, so the key used for signing is not
            // sent.
            string reqJson = JsonHelper.ToJson(req, false, new string[] { "secret", "url" });
            string rep = string.Empty;
            // When the post fails, whatever rep holds is appended to the error text.
            if (NetUtils.PostTrans_Json(req.url, reqJson, ref rep))
            {
                res = JsonHelper.FromJson<R_GetCertificate>(rep);
                // Only code is checked here, while the other calls also check errcode. On success
                // msg stays null and res is returned.
                if (res.code != 0)
                {
                    msg = ErrorMsg.E2002("接口[cert]返回[失败]:" + res.msg);
                    return false;
                }
            }
            else
            {
                msg = ErrorMsg.E2002("接口调用失败:" + rep);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 查询卡信息
        /// </summary>
        public static bool QueryInfo(P_CzkQuery req, out R_CzkQuery res, out MsgInfo msg)
        {
            msg = null;
            string errMsg = string.Empty;
            res = null;
            InterfaceParam ifeparam = null;
            bool bRet = false;
            // Resolves merchant id, app key and base URL from the stored interface settings. On
            // failure this returns false with errMsg in msg.
            bRet = PosDBProc.GetInterfaceParam(req.interfaceId, out ifeparam, out errMsg);
            if (!bRet)
            {
                msg = ErrorMsg.E2001(errMsg);
                return bRet;
            }

            string appkey = ifeparam.Appkey;
            // Overwrites caller-supplied interfaceId and Merchant_id with the stored settings, so
            // the signature always uses the configured merchant.
            req.interfaceId = ifeparam.Id.ToString();
            req.Merchant_id = ifeparam.Val1;
            //验签
            SortedDictionary<string, string> sParams = new SortedDictionary<string, string>();
            sParams.Add("merchant_id", req.Merchant_id);
            sParams.Add("card_no", req.Card_no);
            sParams.Add("card_sn", req.Card_sn);
            string Sign = PosBussiness.Encrypt_hmacsha256(MakeRequestString(sParams), appkey);
            req.Sign = Sign;

            // interfaceId only selects the stored settings, so it is left out of the body.
            string reqJson = JsonHelper.ToJson(req, false, new string[] { "interfaceId" });
            string rep = string.Empty;
            if (NetUtils.PostTrans_Json(ifeparam.Url + "query", reqJson, ref rep))
            {
                // If the reply parses to null, the field access below throws.
                res = JsonHelper.FromJson<R_CzkQuery>(rep);
                // A nonzero value in either field counts as failure. errmsg is preferred in the
                // message, and msg is used only when errmsg is empty.
                if (res.errcode != 0 ||
                    res.code != 0)
                {
                    if (string.IsNullOrEmpty(res.errmsg))
                    {
                        msg = ErrorMsg.E2002("接口[query]返回[失败]:" + res.msg);
                    }
                    else
                    {
                        msg = ErrorMsg.E2002("接口[query]返回[失败]:" + res.errmsg);
                    }
                    return false;
                }
            }
            else
            {
                msg = ErrorMsg.E2002("接口调用失败:" + rep);
                return false;
            }
            // bRet is true here, since the lookup succeeded and no failure branch returned.
            return bRet;
        }

        /// <summary>
        /// 长宜大益成长卡支付
        /// </summary>
        public static bool CZKPay(P_CzkPay req, out R_CzkPay res, out MsgInfo msg)
        {
            msg = null;
            string errMsg = string.Empty;
            res = null;
            InterfaceParam ifeparam = null;
            bool bRet = false;
            bRet = PosDBProc.GetInterfaceParam(req.interfaceId, out ifeparam, out errMsg);
            if (!bRet)
            {
                msg = ErrorMsg.E2001(errMsg);
                return bRet;
            }

            string appkey = ifeparam.Appkey;
            req.interfaceId = ifeparam.Id.ToString();
            req.Merchant_id = ifeparam.Val1;

            // The certificate is fetched again on every payment, using the app key as the secret
            // and the stored base URL plus "cert".
            P_GetCertificate pgc = new P_GetCertificate();
            pgc.merchant_id = req.Merchant_id;
            pgc.secret = appkey;
            pgc.url = ifeparam.Url + "cert";
            R_GetCertificate rgc;
            // On failure, the msg set by GetCertificate is returned unchanged.
            bRet = GetCertificate(pgc,out rgc,out msg);
            if (!bRet)
            {
                return bRet;
            }
            // Round-trips rgc.data through JSON to turn its untyped contents into a
            // CertificateInfo.
            CertificateInfo czkcert = JsonHelper.FromJson<CertificateInfo>(JsonHelper.ToJson(rgc.data));
            req.Certificate = czkcert.certificate;

            //验签
            SortedDictionary<string, string> sParams = new SortedDictionary<string, string>();
            sParams.Add("merchant_id", req.Merchant_id);
            sParams.Add("card_no", req.Card_no);
            sParams.Add("card_sn", req.Card_sn);
            sParams.Add("shop_id", req.Shop_id);
            sParams.Add("cash_id", req.Cash_id);
            sParams.Add("cashier_no", req.Cashier_no);
            sParams.Add("transaction_tick", req.Transaction_tick);
            sParams.Add("transaction_id", req.Transaction_id);
            sParams.Add("payment_amount", req.Payment_amount);
            // The certificate is part of the signed text, so it must be set before signing.
            sParams.Add("certificate", req.Certificate);

            string Sign = PosBussiness.Encrypt_hmacsha256(MakeRequestString(sParams), appkey);
            req.Sign = Sign;


            // interfaceId, orderNo and guid are kept out of the posted body.
            string reqJson = JsonHelper.ToJson(req, false, new string[] { "interfaceId","orderNo","guid" });
            string rep = string.Empty;
            if (NetUtils.PostTrans_Json(ifeparam.Url + "pay", reqJson, ref rep))
            {
                res = JsonHelper.FromJson<R_CzkPay>(rep);
                if (res.errcode != 0 ||
                    res.code != 0)
                {
                    if (string.IsNullOrEmpty(res.errmsg))
                    {
                        msg = ErrorMsg.E2002("接口[pay]返回[失败]:" + res.msg);
                    }
                    else
                    {
                        msg = ErrorMsg.E2002("接口[pay]返回[失败]:" + res.errmsg);
                    }
                    return false;
                }
            }
            else
            {
                msg = ErrorMsg.E2002("接口调用失败:" + rep);
                return false;
            }
            // Reached only when the lookup, the certificate fetch and the post all succeeded.
            return bRet;
        }

        /// <summary>
        /// 长宜大益成长卡退款
        /// </summary>
        public static bool CZKRefund(P_CzkPay req, out R_CzkPay res, out MsgInfo msg)
        {
            msg = null;
            string errMsg = string.Empty;
            res = null;
            InterfaceParam ifeparam = null;
            bool bRet = false;
            // Follows the same steps as CZKPay, but it signs refund_amount instead of
            // payment_amount and posts to "refund".
            bRet = PosDBProc.GetInterfaceParam(req.interfaceId, out ifeparam, out errMsg);
            if (!bRet)
            {
                msg = ErrorMsg.E2001(errMsg);
                return bRet;
            }

            string appkey = ifeparam.Appkey;
            req.interfaceId = ifeparam.Id.ToString();
            req.Merchant_id = ifeparam.Val1;

            P_GetCertificate pgc = new P_GetCertificate();
            pgc.merchant_id = req.Merchant_id;
            pgc.secret = appkey;
            pgc.url = ifeparam.Url + "cert";
            R_GetCertificate rgc;
            bRet = GetCertificate(pgc, out rgc, out msg);
            if (!bRet)
            {
                return bRet;
            }
            CertificateInfo czkcert = JsonHelper.FromJson<CertificateInfo>(JsonHelper.ToJson(rgc.data));
            req.Certificate = czkcert.certificate;

            //验签
            SortedDictionary<string, string> sParams = new SortedDictionary<string, string>();
            sParams.Add("merchant_id", req.Merchant_id);
            sParams.Add("card_no", req.Card_no);
            sParams.Add("card_sn", req.Card_sn);
            sParams.Add("shop_id", req.Shop_id);
            sParams.Add("cash_id", req.Cash_id);
            sParams.Add("cashier_no", req.Cashier_no);
            sParams.Add("transaction_tick", req.Transaction_tick);
            sParams.Add("transaction_id", req.Transaction_id);
            // Refund_amount takes the place that payment_amount has in the payment signature.
            sParams.Add("refund_amount", req.Refund_amount);
            sParams.Add("certificate", req.Certificate);

            string Sign = PosBussiness.Encrypt_hmacsha256(MakeRequestString(sParams), appkey);
            req.Sign = Sign;


            // The refund body omits the same three fields as a payment.
            string reqJson = JsonHelper.ToJson(req, false, new string[] { "interfaceId", "orderNo", "guid" });
            string rep = string.Empty;
            if (NetUtils.PostTrans_Json(ifeparam.Url + "refund", reqJson, ref rep))
            {
                res = JsonHelper.FromJson<R_CzkPay>(rep);
                if (res.errcode != 0 ||
                    res.code != 0)
                {
                    if (string.IsNullOrEmpty(res.errmsg))
                    {
                        msg = ErrorMsg.E2002("接口[refund]返回[失败]:" + res.msg);
                    }
                    else
                    {
                        msg = ErrorMsg.E2002("接口[refund]返回[失败]:" + res.errmsg);
                    }
                    return false;
                }
            }
            else
            {
                msg = ErrorMsg.E2002("接口调用失败:" + rep);
                return false;
            }
            // The reply is parsed into the same R_CzkPay type that payments use.
            return bRet;
        }

        /// <summary>
        /// 拼接发送参数字符串
        /// </summary>
        /// <param name="paramsMap"></param>
        /// <returns></returns>
        private static string MakeRequestString(SortedDictionary<string, string> paramsMap)
        {
            // Builds "key=value" pairs joined by "&" in the dictionary's key order. Values are not
            // URL-encoded.
            StringBuilder sb = new StringBuilder();
            foreach (var val in paramsMap)
            {
                // Null or empty values are skipped. For example, {b:"2", a:"1", c:""} yields
                // "a=1&b=2".
                if (!string.IsNullOrEmpty(val.Value))
                {
                    sb.Append(val.Key + "=" + val.Value + "&");
                }
            }
            // Removes the trailing "&". If every value was empty, nothing was appended and an
            // empty string is returned.
            int index = sb.Length;
            if (index > 0)
            {
                sb.Remove(index - 1, 1);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 采用 HMAC/SHA256 加密签名
        /// </summary>
        /// <param name="message"></param>
        /// <param name="secret"></param>
        /// <returns></returns>
        private static string Encrypt_hmacsha256(String message, String secret)
        {
            // A null secret is treated as an empty key rather than throwing.
            secret = secret ?? "";
            UTF8Encoding utf8encoding = new UTF8Encoding();
            // Both the key and the message are encoded as UTF-8 before hashing.
            Byte[] keyByte = utf8encoding.GetBytes(secret);
            Byte[] messageBytes = utf8encoding.GetBytes(message);
            using (HMACSHA256 hmacsha256 = new HMACSHA256(keyByte))
            {
                Byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashmessage.Length; i++)
                {
                    // Each of the 32 hash bytes becomes two lowercase hex digits, giving a
                    // 64-character signature.
                    sb.Append(hashmessage[i].ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
