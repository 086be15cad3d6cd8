/*
 * Drives an electronic invoice service over HTTP for point-of-sale orders. It can fetch a QR code
 * for a pending invoice, query an invoice, void a pending one, and reverse an issued one when
 * goods are returned. Each public operation loads the settings row for interface id 809 through
 * PosDBProc and gets a fresh OAuth client-credentials token from GetToken. It then passes that
 * token to WebUtils.Trans. Service requests are logged through SaveIntetfaceInfo before sending
 * and again with the response, keyed by a GUID-based tra_id. Failures return false with an E2002
 * MsgInfo, except in ISSUE, where a failed or empty status query lets the return go ahead.
 */
using CommonService;
using CommonService.PubData;
using CommonService.Utils.Common;
using CYInterface_DZFP_LANVOVIO.Data;
using CYInterface_DZFP_LANVOVIO.DBProc;
using CYInterface_DZFP_LANVOVIO.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace CYInterface_DZFP_LANVOVIO.Bussiness
{
    /// <summary>
    /// Has only static methods and no fields, so calls share nothing except the database settings.
    /// </summary>
    public class PosBussiness
    {
        /// <summary>
        /// Posts the token request as JSON and returns the access_token from the response. msg
        /// stays null on success and is set only when the transport call fails.
        /// </summary>
        public static bool GetToken(P_GetToken req, out string token, out MsgInfo msg)
        {
            msg = null;
            token = string.Empty;
            bool flag = false;
            string[] name = new string[] { "Url" };
            string reqStr = JsonHelper.ToJson(req, false, name);
            
            string res_json = string.Empty;

            // The endpoint is plain concatenation, so Url must end with a slash: a base ending in
            // "/" gives ".../api/oauth/token".
            if(WebUtils.PostTrans_Json(req.Url + "api/oauth/token", reqStr, "", ref res_json))
            {
                // After the call res_json holds the response body. On failure it holds the error text
                // used in msg.
                JObject jobj = JObject.Parse(res_json);
                // Only access_token is read and nothing is cached, so every operation requests its
                // own token.
                token = jobj["access_token"].ToString();
                flag = true;
            }
            else
            {
                msg = ErrorMsg.E2002("接口调用失败:" + res_json);
                return false;
            }

            return flag;
        }

        /// <summary>
        /// Creates a pending invoice and returns its QR code URL. It loads settings and a token,
        /// fills the body from GetTicketInfo plus merchant fields from settings, then posts to
        /// v2/invoice/wait-issue.
        /// </summary>
        public static bool GETQRCODEURL(P_GETQRCODEURL req, out R_GETQRCODEURL res, out MsgInfo msg)
        {
            msg = null;
            string msgId = string.Empty;
            res = null;
            bool flag = false;
            // Whatever interfaceId the caller set is overwritten, so the settings lookup and every
            // log record use 809.
            req.interfaceId = "809";
            InterfaceParam interfaceParam;

            flag = PosDBProc.GetInterfaceParam(req.interfaceId, out interfaceParam, out msgId);
            if (!flag)
            {
                msg = ErrorMsg.E2002(msgId);
                return false;
            }
            // Token settings come from the same row: the base Url and Val8 as client secret, with
            // a fixed client id and the client_credentials grant.
            P_GetToken reqToken = new P_GetToken();
            reqToken.Url = interfaceParam.Url;
            reqToken.Client_id = "CY";
            reqToken.Grant_type = "client_credentials";
            reqToken.Client_secret = interfaceParam.Val8;
            string token = "";
            flag=GetToken(reqToken,out token, out msg);
            if(!flag)
            {
                return false;
            }
            P_CreateInvoice reqCreateInvoice=new P_CreateInvoice();

            // GetTicketInfo fills reqCreateInvoice from the order and ddly. When it returns false,
            // any msg it set is replaced by the generic message in the else branch.
            if (PosDBProc.GetTicketInfo(req.OrderNo,-1, req.ddly, ref reqCreateInvoice, out msg))
            {
                // These assignments run after GetTicketInfo, so they override anything it put in
                // the same fields. Appkey becomes the terminal id, and Val1 to Val7 map in order
                // onto vendorNo through issuer.
                reqCreateInvoice.terminalId = interfaceParam.Appkey;
                //税务登记号
                reqCreateInvoice.vendorNo = interfaceParam.Val1;
                //商家名称
                reqCreateInvoice.vendor = interfaceParam.Val2;
                //商家地址
                reqCreateInvoice.venAddrTel = interfaceParam.Val3;
                //商家账户
                reqCreateInvoice.venBnkNo = interfaceParam.Val4;
                //收款人
                reqCreateInvoice.payee = interfaceParam.Val5;
                //复合人
                reqCreateInvoice.checker = interfaceParam.Val6;
                //开票人
                reqCreateInvoice.issuer = interfaceParam.Val7;
                //业务系统
                reqCreateInvoice.businessSystem = "CY";


            }
            else
            {
                msg = ErrorMsg.E2002("获取发票二维码失败:" + req.OrderNo);
                return false;
            }
            string reqStr = JsonHelper.ToJson(reqCreateInvoice);
            LogHelper.Info("reqStr:" + JsonHelper.ToJson(reqCreateInvoice), "");

            string res_json = string.Empty;
            // Format N gives 32 hex digits with no hyphens. The before and after records of this
            // call share this id.
            string tra_id = Guid.NewGuid().ToString("N");
            // The record written before sending has an empty response and -1 where the later
            // record has 1. Spaces are stripped only from the logged copy; reqStr is sent
            // unchanged.
            CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：GETQRCODEURL", reqStr.Replace(" ", ""), "", "", "", -1, tra_id);
            // Success needs both a true transport result and a non-empty body. The body is not
            // checked beyond deserialization.
            if (WebUtils.Trans(interfaceParam.Url+"v2/invoice/wait-issue", reqStr, token, ref res_json)&&!string.IsNullOrEmpty(res_json))
            {
                // The names differ between the two types: outTraceNo maps to Out_trade_no and
                // transactionId maps to Trade_no.
                R_Invoice r = JsonHelper.FromJson<R_Invoice>(res_json);
                res = new R_GETQRCODEURL();
                res.Out_trade_no = r.outTraceNo;
                res.QrCodeUrl = r.qrCodeUrl;
                res.Trade_no = r.transactionId;
                res.ExpirationDate = r.expirationDate;
                CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：GETQRCODEURL", reqStr.Replace(" ", ""), res_json.Replace(" ", ""), "", "", 1, tra_id);
                flag = true;
            }
            else
            {
                // The message uses the outTraceNo that GetTicketInfo supplied. The record marks
                // the failure with "-1".
                msg = ErrorMsg.E2002("获取二维码失败:" + reqCreateInvoice.outTraceNo);
                CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：GETQRCODEURL", reqStr.Replace(" ", ""), res_json.Replace(" ", ""), "-1", "", 1, tra_id);
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Queries an invoice by trace number and returns the first entry's trade numbers, QR code
        /// URL, expiry and status. An empty list is reported as not found.
        /// </summary>
        public static bool QUERYINVOICE(P_GETQRCODEURL req, out R_GETQRCODEURL res, out MsgInfo msg)
        {
            msg = null;
            string msgId = string.Empty;
            res = null;
            InterfaceParam interfaceParam=null;
            req.interfaceId = "809"; 
            bool flag = PosDBProc.GetInterfaceParam(req.interfaceId, out interfaceParam, out msgId);
            if (!flag)
            {
                msg = ErrorMsg.E2002(msgId);
                return false;
            }
            P_GetToken reqToken = new P_GetToken();
            reqToken.Url = interfaceParam.Url;
            reqToken.Client_id = "CY";
            reqToken.Grant_type = "client_credentials";
            reqToken.Client_secret = interfaceParam.Val8;
            string token = "";
            flag = GetToken(reqToken, out token, out msg);
            if (!flag)
            {
                return false;
            }

            P_QueryInvoice req_PQueryInvoice = new P_QueryInvoice();
            // The trace number is "CY" plus OrderNo_old when it is set, otherwise plus OrderNo.
            // OrderNo "1001" with an empty OrderNo_old queries "CY1001"; with OrderNo_old "0999"
            // it queries "CY0999".
            if (string.IsNullOrEmpty(req.OrderNo_old))
            {
                req_PQueryInvoice.outTraceNo = "CY" + req.OrderNo;
            }
            else
            {
                req_PQueryInvoice.outTraceNo = "CY" + req.OrderNo_old;
            }

            req_PQueryInvoice.vendorNo = interfaceParam.Val1;
            string reqStr = JsonHelper.ToJson(req_PQueryInvoice);
            LogHelper.Info("reqStr:" + JsonHelper.ToJson(req_PQueryInvoice), "");

            string res_json = string.Empty;
            string tra_id = Guid.NewGuid().ToString("N");
            CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：QUERYINVOICE", reqStr.Replace(" ", ""), "", "", "", -1, tra_id);
            if (WebUtils.Trans(interfaceParam.Url + "v2/invoice/query", reqStr, token, ref res_json) && !string.IsNullOrEmpty(res_json))
            {
                // Deserialization, the count log and the mapping all sit in the try, so any
                // exception while reading the body ends in the catch.
                try
                {
                    R_QueryInvoice resQueryInvoice = JsonHelper.FromJson<R_QueryInvoice>(res_json);
                    LogHelper.Info("订单号：" + req_PQueryInvoice.outTraceNo + ",查到的发票数量：" + resQueryInvoice.invoiceList.Count, "");
                    // When several invoices match, only invoiceList[0] is used.
                    if (resQueryInvoice.invoiceList.Count>0)
                    {
                        res = new R_GETQRCODEURL();
                        res.Out_trade_no = resQueryInvoice.invoiceList[0].outTraceNo;
                        res.QrCodeUrl = resQueryInvoice.invoiceList[0].qrCodeUrl;
                        res.Trade_no = resQueryInvoice.invoiceList[0].transactionId;
                        res.ExpirationDate = resQueryInvoice.invoiceList[0].expirationDate;
                        res.InvoiceStatus = resQueryInvoice.invoiceList[0].invoiceStatus;
                        CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：QUERYINVOICE", reqStr.Replace(" ", ""), res_json.Replace(" ", ""), "", "", 1, tra_id);
                        flag = true;
                    }
                    else
                    {
                        msg = ErrorMsg.E2002("没有查到该发票:" + req_PQueryInvoice.outTraceNo);
                        CommonUtils.SaveIntetfaceInfo("1", req_PQueryInvoice.outTraceNo, req.interfaceId, "星联发票接口：QUERYINVOICE", reqStr.Replace(" ", ""), res_json.Replace(" ", ""), "-1", "", 1, tra_id);
                        return false;
                    }
                }
                catch(Exception ex)
                {
                    // This path writes no after-call record. The exception text goes only to the
                    // info log.
                    msg = ErrorMsg.E2002("返回参数异常");
                    LogHelper.Info(msg.msg+":"+ex.Message, "");
                    return false;
                }
            }
            else
            {
                // Covers both a failed transport call and an empty body.
                msg = ErrorMsg.E2002("调用失败:" + res_json);
                CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：QUERYINVOICE", reqStr.Replace(" ", ""),res_json.Replace(" ", ""), "-1", "", 1, tra_id);
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Voids a pending invoice through v2/invoice/void-wait. Unlike QUERYINVOICE, OrderNo is
        /// sent unchanged, with no "CY" prefix and no OrderNo_old fallback, and res stays null on
        /// every path.
        /// </summary>
        public static bool VOIDWAIT(P_GETQRCODEURL req, out R_GETQRCODEURL res, out MsgInfo msg)
        {
            msg = null;
            string msgId = string.Empty;
            res = null;
            InterfaceParam interfaceParam = null;
            req.interfaceId = "809";
            bool flag = PosDBProc.GetInterfaceParam(req.interfaceId, out interfaceParam, out msgId);
            if (!flag)
            {
                msg = ErrorMsg.E2002(msgId);
                return false;
            }
            P_GetToken reqToken = new P_GetToken();
            reqToken.Url = interfaceParam.Url;
            reqToken.Client_id = "CY";
            reqToken.Grant_type = "client_credentials";
            reqToken.Client_secret = interfaceParam.Val8;
            string token = "";
            flag = GetToken(reqToken, out token, out msg);
            if (!flag)
            {
                return false;
            }
            P_QueryInvoice req_PQueryInvoice = new P_QueryInvoice();
            req_PQueryInvoice.outTraceNo = req.OrderNo;
            req_PQueryInvoice.vendorNo = interfaceParam.Val1;
            string reqStr = JsonHelper.ToJson(req_PQueryInvoice);
            LogHelper.Info("reqStr:" + JsonHelper.ToJson(req_PQueryInvoice), "");

            string res_json = string.Empty;
            string tra_id = Guid.NewGuid().ToString("N");
            CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：VOIDWAIT", reqStr.Replace(" ", ""), "", "", "", -1, tra_id);
            if (WebUtils.Trans(interfaceParam.Url + "v2/invoice/void-wait", reqStr, token, ref res_json))
            {
                // A true transport result is not enough; the body must also be non-empty. Its
                // content is not inspected.
                if (!string.IsNullOrEmpty(res_json))
                {
                    CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：VOIDWAIT", reqStr.Replace(" ", ""), res_json.Replace(" ", ""), "", "", 1, tra_id);
                    flag = true;
                }
                else
                {
                    msg = ErrorMsg.E2002("待开发票作废失败:" + res_json);
                    CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：VOIDWAIT", reqStr.Replace(" ", ""), res_json.Replace(" ", ""), "-1", "", 1, tra_id);
                    flag = false;
                }
            }
            else
            {
                msg = ErrorMsg.E2002("待开发票作废失败:" + res_json);
                CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：VOIDWAIT", reqStr.Replace(" ", ""), res_json.Replace(" ", ""), "-1", "", 1, tra_id);
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 已开发票冲红
        /// </summary>
        /// <param name="req"></param>
        /// <param name="res"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public static bool ISSUE(P_GETQRCODEURL req, out R_GETQRCODEURL res, out MsgInfo msg)
        {
            // Queries the status first. An issued invoice is reversed with a red invoice, a
            // pending one is voided, and anything else lets the return proceed. Returns false when
            // settings or token fail, or when the reversal or void fails or the reversal throws.
            msg = null;
            string msgId = string.Empty;
            res = null;
            bool flag = false;
            req.interfaceId = "809";
            InterfaceParam interfaceParam;

            flag = PosDBProc.GetInterfaceParam(req.interfaceId, out interfaceParam, out msgId);
            if (!flag)
            {
                msg = ErrorMsg.E2002(msgId);
                return false;
            }

            P_GetToken reqToken = new P_GetToken();
            reqToken.Url = interfaceParam.Url;
            reqToken.Client_id = "CY";
            reqToken.Grant_type = "client_credentials";
            reqToken.Client_secret = interfaceParam.Val8;
            string token = "";
            flag = GetToken(reqToken, out token, out msg);
            if (!flag)
            {
                return false;
            }
            #region 开票状态查询
            // Same CY plus OrderNo_old-or-OrderNo rule as QUERYINVOICE. The reversal and void
            // below reuse this trace number.
            P_QueryInvoice req_PQueryInvoice = new P_QueryInvoice();
            if (string.IsNullOrEmpty(req.OrderNo_old))
            {
                req_PQueryInvoice.outTraceNo = "CY" + req.OrderNo;
            }
            else
            {
                req_PQueryInvoice.outTraceNo = "CY" + req.OrderNo_old;
            }

            req_PQueryInvoice.vendorNo = interfaceParam.Val1;
            string reqStr = JsonHelper.ToJson(req_PQueryInvoice);
            LogHelper.Info("查询开票状态reqStr:" + JsonHelper.ToJson(req_PQueryInvoice), "");

            string res_json = string.Empty;
            // One GUID serves all three steps. The query logs with tra_id itself, the reversal
            // with "10" prefixed and the void with "20" prefixed, giving 34-character ids distinct
            // from the 32-character query id.
            string tra_id = Guid.NewGuid().ToString("N");
            CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：ISSUEQUERY", reqStr.Replace(" ", ""), "", "", "", -1, tra_id);
            bool bl = WebUtils.Trans(interfaceParam.Url + "v2/invoice/query", reqStr, token, ref res_json);
            // flag is still true from GetToken here. Without this reset, a failed query would
            // reach the status branch with res still null.
            flag = false;
            if (bl && !string.IsNullOrEmpty(res_json))
            {
                try
                {
                    // An empty invoiceList leaves flag false and writes no after-call record. The
                    // code below treats this like a failed query.
                    R_QueryInvoice resQueryInvoice = JsonHelper.FromJson<R_QueryInvoice>(res_json);
                    if (resQueryInvoice.invoiceList.Count > 0)
                    {
                        res = new R_GETQRCODEURL();
                        // The raw response text is kept so the issued branch can parse it again
                        // for the full invoice details.
                        res.invoiceList = res_json;
                        res.InvoiceStatus = resQueryInvoice.invoiceList[0].invoiceStatus;
                        CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：ISSUEQUERY", reqStr.Replace(" ", ""), res_json.Replace(" ", ""), "", "", 1, tra_id);
                        flag = true;
                    }
                }
                catch (Exception ex)
                {
                    // The failure is only logged. flag stays false, so the method ends up
                    // returning true.
                    LogHelper.Info(req.OrderNo + ":" + ex.Message,"");
                    flag = false;
                }
            }
            #endregion
            if (flag)
            {
                LogHelper.Info("退货时查到得到的发票状态：" + res.InvoiceStatus + ",单号：" + req_PQueryInvoice.outTraceNo,"");
                // Statuses are compared as exact strings. "已开具" (issued) leads to a red reversal,
                // "待开未过期" (pending, not expired) to a void, and any other value returns true.
                if (res.InvoiceStatus.Equals("已开具"))
                {
                    try
                    {
                        // The stored query JSON is parsed again, and only the first invoice is
                        // reversed.
                        R_QueryInvoice resQueryInvoice = JsonHelper.FromJson< R_QueryInvoice>(res.invoiceList);
                        InvoiceInfo invoiceInfo = resQueryInvoice.invoiceList[0];
                        #region 电子发票冲红

                        P_CreateInvoice reqCI = new P_CreateInvoice();
                        reqCI.issueType = "1";//1表示红字开票
                        // readInvoice points the red invoice at the original through the invoice
                        // code and number from the query result.
                        reqCI.readInvoice = new ReadInvoice();
                        reqCI.readInvoice.originalInvoiceCode = invoiceInfo.invoiceCode;
                        reqCI.readInvoice.originalInvoiceNo = invoiceInfo.invoiceNo;
                        reqCI.readInvoice.specialRedInvoiceFlag = "0";//冲红时必填项 0表示是按清单冲红，1表示是按整张发票冲红
                        // This is the same number the status query used, "CY" plus OrderNo_old (or
                        // OrderNo when that is empty), so the reversal refers to the queried order.
                        reqCI.outTraceNo = req_PQueryInvoice.outTraceNo;//编写规则：CY+订单号
                        //合计含税金额(税价合计)
                        reqCI.totalAmount = invoiceInfo.totalAmount;
                        //合计税额
                        reqCI.totalTaxAmount = invoiceInfo.totalTaxAmount;
                        //合计不含税金额(不含税价合计)
                        reqCI.totalAmountWithTax = invoiceInfo.totalAmountWithTax;
                        // The goods list, totals, purchaser and contact fields are copied from the
                        // original invoice, and the merchant fields come from settings as in
                        // GETQRCODEURL.
                        reqCI.goodsItems = invoiceInfo.goodsItems;
                        reqCI.purchaserNo = invoiceInfo.purchaserTaxpayerRegistrationNo;
                        reqCI.purchaser = invoiceInfo.purchaserName;
                        reqCI.guestMobile = invoiceInfo.guestMobile;
                        reqCI.guestEmail = invoiceInfo.guestEmail;
                        reqCI.invoiceType = invoiceInfo.invoiceType;
                        //终端号
                        reqCI.terminalId = interfaceParam.Appkey;
                        //税务登记号
                        reqCI.vendorNo = interfaceParam.Val1;
                        //商家名称
                        reqCI.vendor = interfaceParam.Val2;
                        //商家地址
                        reqCI.venAddrTel = interfaceParam.Val3;
                        //商家账户
                        reqCI.venBnkNo = interfaceParam.Val4;
                        //收款人
                        reqCI.payee = interfaceParam.Val5;
                        //复合人
                        reqCI.checker = interfaceParam.Val6;
                        //开票人
                        reqCI.issuer = interfaceParam.Val7;

                        // Kept apart from reqStr, which still holds the query body that the void
                        // branch reuses.
                        string reqStrData = JsonHelper.ToJson(reqCI);
                        LogHelper.Info("已开发票冲红reqStrData:" + JsonHelper.ToJson(reqCI), "");

                        res_json = string.Empty;
                        CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：ISSUE", reqStrData.Replace(" ", ""), "", "", "", -1, "10" + tra_id);
                        if (WebUtils.Trans(interfaceParam.Url + "v2/invoice/issue", reqStrData, token, ref res_json) && !string.IsNullOrEmpty(res_json))        //处理返回结果
                        {
                            // On success, res is replaced by the issue response, which drops the
                            // query status and raw JSON stored earlier.
                            res = JsonHelper.FromJson<R_GETQRCODEURL>(res_json);
                            CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：ISSUE", reqStrData.Replace(" ", ""), res_json.Replace(" ", ""), "", "", 1, "10" + tra_id);
                            flag = true;
                        }
                        else
                        {
                            msg = ErrorMsg.E2002("电子发票冲红失败:" + reqCI.outTraceNo);
                            CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：ISSUE", reqStrData.Replace(" ", ""), res_json.Replace(" ", ""), "-1", "", 1, "10" + tra_id);
                            return false;
                        }
                        #endregion
                    }
                    catch (Exception ex)
                    {
                        // Any exception here, including while parsing the stored query JSON,
                        // returns false.
                        msg = ErrorMsg.E2002("返回参数异常");
                        LogHelper.Info(msg.msg + ":" + ex.Message, "");
                        return false;
                    }

                }
                else if (res.InvoiceStatus.Equals("待开未过期"))
                {
                    #region 待开发票作废
                    // The void request reuses reqStr, the same body sent to the query. It
                    // therefore carries the CY-prefixed trace number, unlike the public VOIDWAIT.
                    LogHelper.Info("待开发票作废reqStr:" + JsonHelper.ToJson(req_PQueryInvoice), "");

                    res_json = string.Empty;
                    // Records use "20" plus tra_id to stay distinct from the query and reversal
                    // records.
                    CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：void-wait", reqStr.Replace(" ", ""), "", "", "", -1, "20" + tra_id);
                    if (WebUtils.Trans(interfaceParam.Url + "v2/invoice/void-wait", reqStr, token, ref res_json) && !string.IsNullOrEmpty(res_json))
                    {
                        CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：void-wait", reqStr.Replace(" ", ""), res_json.Replace(" ", ""), "", "", 1, "20" + tra_id);
                        flag = true;
                    }
                    else
                    {
                        msg = ErrorMsg.E2002("待开发票作废失败:" + res_json);
                        CommonUtils.SaveIntetfaceInfo("1", req.OrderNo, req.interfaceId, "星联发票接口：void-wait", reqStr.Replace(" ", ""), res_json.Replace(" ", ""), "-1", "", 1, "20" + tra_id);
                        flag = false;
                    }
                    #endregion
                }
                else
                {
                    LogHelper.Info("没有开过发票，可直接退货:" + req.OrderNo, "");
                    return true;
                }
            }
            else
            {
                // Reached when the query call fails, the body is empty, no invoice is listed or
                // parsing throws. All of these return true, as if no invoice existed.
                LogHelper.Info(req.OrderNo+":查询发票开票状态失败/没有开过发票","");
                return true;
            }
            // flag is true after a successful reversal or void and false after a failed void.
            return flag;
        }
    }
}
