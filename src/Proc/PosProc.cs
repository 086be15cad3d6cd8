/*
 * Entry point for POS invoice requests. General normalises any incoming object into a
 * P_GETQRCODEURL by round-tripping it through JSON, then dispatches on its tradeType to one of
 * four handlers. Each handler calls the matching PosBussiness operation, returns the typed result
 * as resObj only when that call succeeds, and passes its message through unchanged. MakeResponse
 * converts a platform BaseResponse into the internal R_Innner_Resp and, for completed trades,
 * records the payment through PosDBProc.SavePaymentDetail.
 */
using CommonService.PubData;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using CYInterface_DZFP_LANVOVIO.Bussiness;
using CYInterface_DZFP_LANVOVIO.Data;
using CYInterface_DZFP_LANVOVIO.DBProc;
using CYInterface_DZFP_LANVOVIO.InnerData;
using System;

namespace CYInterface_DZFP_LANVOVIO.Proc
{
    public class PosProc
    {
        public static bool General(object reqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;

            P_GETQRCODEURL reqObjFmt = null;
            try
            {
                // Serialising and then deserialising lets callers pass any object whose JSON shape
                // matches P_GETQRCODEURL. A conversion exception becomes an E2001 error.
                reqObjFmt = JsonHelper.FromJson<P_GETQRCODEURL>(JsonHelper.ToJson(reqObj));
            }
            catch (Exception)
            {
                msgInfo = ErrorMsg.E2001("入参转化失败");
                return false;
            }

            #region 处理对应交易
            string tradeType = reqObjFmt.tradeType;
            // A null or empty tradeType is rejected before dispatch.
            if (string.IsNullOrEmpty(tradeType))
            {
                msgInfo = ErrorMsg.E2001("接口类型错误");
                return false;
            }

            // Matching is exact and case-sensitive. Any other code reaches the final branch and
            // gets an unsupported-type error.
            if (tradeType.Equals(InnerData.CommonData.INTERFACE_GETQRCODEURL))
            {
                return Func_GETQRCODEURL(reqObjFmt, out resObj, out msgInfo);
            }
            else if (tradeType.Equals(InnerData.CommonData.INTERFACE_QUERYINVOICE))
            {
                return Func_QUERYINVOICE(reqObjFmt, out resObj, out msgInfo);
            }
            else if (tradeType.Equals(InnerData.CommonData.INTERFACE_VOIDWAIT))
            {
                return Func_VOIDWAIT(reqObjFmt, out resObj, out msgInfo);
            }
            else if (tradeType.Equals(InnerData.CommonData.INTERFACE_ISSUE))
            {
                return Func_ISSUE(reqObjFmt, out resObj, out msgInfo);
            }
            else
            {
                msgInfo = ErrorMsg.E2001("不支持此交易类型");
                return false;
            }
            #endregion
        }

        /// <summary>
        /// On failure resObj stays null and msgInfo holds whatever PosBussiness.GETQRCODEURL set.
        /// </summary>
        public static bool Func_GETQRCODEURL(P_GETQRCODEURL reqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;
            R_GETQRCODEURL res;
            bool bRes = PosBussiness.GETQRCODEURL(reqObj, out res, out msgInfo);
            if(bRes)
                resObj = res;
            return bRes;
        }

        /// <summary>
        /// Returns the same result type as the QR-code call. On success, invoiceList is overwritten
        /// with an empty string before the result is handed back.
        /// </summary>
        public static bool Func_QUERYINVOICE(P_GETQRCODEURL reqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;
            R_GETQRCODEURL res;
            bool bRes = PosBussiness.QUERYINVOICE(reqObj, out res, out msgInfo);
            if (bRes)
            {
                res.invoiceList = "";
                resObj = res;
            }
            return bRes;
        }

        public static bool Func_VOIDWAIT(P_GETQRCODEURL reqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;
            R_GETQRCODEURL res;
            bool bRes = PosBussiness.VOIDWAIT(reqObj, out res, out msgInfo);
            if (bRes)
                resObj = res;
            return bRes;
        }

        public static bool Func_ISSUE(P_GETQRCODEURL reqObj, out object resObj, out MsgInfo msgInfo)
        {
            resObj = null;
            msgInfo = null;
            R_GETQRCODEURL res;
            bool bRes = PosBussiness.ISSUE(reqObj, out res, out msgInfo);
            if (bRes)
                resObj = res;
            return bRes;
        }
        #region Private Function
        private static bool MakeRequest(P_Innner_Request _Innner_Request, out object req, out MsgInfo msgInfo)
        {
            req = null;
            msgInfo = null;
            return true;
        }


        /// <summary>
        /// 拼装返回报文
        /// </summary>
        private static bool MakeResponse(P_Innner_Request _Innner_Request, object resObj, out R_Innner_Resp _Innner_Resp, out MsgInfo msgInfo)
        {
            msgInfo = null;
            _Innner_Resp = new R_Innner_Resp();
            // resObj must be a BaseResponse or a subclass of it, because any other type makes this
            // cast throw. A return_code other than 10000 sets the status to "0" and copies the
            // remote code and message.
            BaseResponse baseResp = (BaseResponse)resObj;
            if(baseResp.return_code!=10000)
            {
                _Innner_Resp.Status = "0";
                _Innner_Resp.ReturnCode = baseResp.return_code+"";
                _Innner_Resp.ReturnMsg = baseResp.return_msg;
            }
            else 
            {
                int retFlag = 0;
                string tradeType = _Innner_Request.TradeType;
                if (tradeType.Equals(InnerData.CommonData.INTERFACE_GETQRCODEURL))
                {
                    R_GETQRCODEURL _sale = (R_GETQRCODEURL)resObj;
                }
                if (retFlag == 3)
                {
                    _Innner_Resp.Status = ((int)OrderState.OS_Waiting_Pay).ToString();
                    _Innner_Resp.ReturnCode = baseResp.return_code + "";
                    _Innner_Resp.ReturnMsg = baseResp.return_msg;
                }
                else if (retFlag == 2)
                {
                    _Innner_Resp.Status = ((int)OrderState.OS_Failure).ToString();
                    _Innner_Resp.ReturnCode = baseResp.Error_code + "";
                    _Innner_Resp.ReturnMsg = baseResp.Error_msg;
                }
                else if (retFlag == 1)
                {
                    _Innner_Resp.ReturnCode = baseResp.return_code + "";
                    _Innner_Resp.ReturnMsg = baseResp.return_msg;
                    _Innner_Resp.Status = ((int)OrderState.OS_Completed).ToString();
                    String payType = "";

                    if (payType.Equals("WXP"))
                    {

                        _Innner_Resp.ChannelType = CommonData.GetChannelType(ChannelType.CT_WX);
                    }
                    else if (payType.Equals("ALP"))
                    {
                        _Innner_Resp.ChannelType = CommonData.GetChannelType(ChannelType.CT_ZFB);
                    }
                    else if (payType.Equals("UNIONQR"))
                    {
                        _Innner_Resp.ChannelType = CommonData.GetChannelType(ChannelType.CT_YLEWM);
                    }
                    else
                    {
                        _Innner_Resp.ChannelType = payType;
                    }

                    try
                    {
                        // Exceptions from recording the payment, such as fee text that does not
                        // parse, are logged and swallowed, so MakeResponse still returns true.
                        PosDBProc.SavePaymentDetail(tradeType, _Innner_Resp.ChannelType, _Innner_Request.Skfs, _Innner_Request.Sktno, _Innner_Request.Jlbh, _Innner_Resp, out msgInfo);
                    }
                    catch (Exception ex)
                    {
                        CommonService.LogHelper.Info("写表失败：" + ex.Message, "");
                    }
                }
            }
            
            return true;
        }
        #endregion
    }
}
