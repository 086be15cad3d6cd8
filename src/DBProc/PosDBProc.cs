/*
 * Reads POS data from the database for the invoice interface: it loads one POS_INTERFACE
 * configuration row by id, turns a paid order into an invoice request, and records a payment
 * result. GetTicketInfo works through the order in fixed stages: order header, invoiceable
 * payments, item lines with product tax data, then allocation. Each stage has its own try, so the
 * logged error names the table that failed. The header stage decides between live and history
 * tables, and that choice and the store number FDBH carry into every later query.
 */
using CommonService.CommonProc;
using CommonService.PubData;
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using CYInterface_DZFP_LANVOVIO.Data;
using CYInterface_DZFP_LANVOVIO.InnerData;
using System;
using System.Data;
using System.Text;

namespace CYInterface_DZFP_LANVOVIO.DBProc
{
    /// <summary>
    /// Static helpers that keep no state between calls. Order numbers, ids and store numbers are
    /// bound through DbHelper.ParamPrefix-named parameters, and only fixed table names are spliced
    /// into the SQL text.
    /// </summary>
    public class PosDBProc
    {
        /// <summary>
        /// Fills res from the first POS_INTERFACE row whose ID matches. If no row exists or the
        /// query throws, res stays null and msg gives the reason. id must be an integer string: it
        /// is parsed before the try, so a non-numeric id throws to the caller.
        /// </summary>
        public static bool GetInterfaceParam(string id, out InterfaceParam res, out string msg)
        {
            msg = string.Empty;
            res = null;
            int _id = int.Parse(id);
            StringBuilder sbSql = new StringBuilder();
            try
            {
                object param = null;
                sbSql.Append("select ID,NAME,APPKEY,APPSECRET,URL,VAL1,VAL2,VAL3,VAL4,VAL5,VAL6,VAL7,VAL8 from POS_INTERFACE WHERE ID= " + DbHelper.ParamPrefix + "ID ");
                param = new { ID = _id };
                DataTable dt = DbHelper.SelectAll(sbSql.ToString(), param);
                if (dt != null && dt.Rows.Count > 0)
                {
                    res = new InterfaceParam();
                    res.Id = _id;
                    res.Name = DbUtils.GetString(dt.Rows[0]["NAME"]);
                    res.Url = DbUtils.GetString(dt.Rows[0]["URL"]);
                    res.Appkey = DbUtils.GetString(dt.Rows[0]["APPKEY"]);
                    res.Appsecret = DbUtils.GetString(dt.Rows[0]["APPSECRET"]);
                    res.Val1 = DbUtils.GetString(dt.Rows[0]["VAL1"]);
                    res.Val2 = DbUtils.GetString(dt.Rows[0]["VAL2"]);
                    res.Val3 = DbUtils.GetString(dt.Rows[0]["VAL3"]);
                    res.Val4 = DbUtils.GetString(dt.Rows[0]["VAL4"]);
                    res.Val5 = DbUtils.GetString(dt.Rows[0]["VAL5"]);
                    res.Val6 = DbUtils.GetString(dt.Rows[0]["VAL6"]);
                    res.Val7 = DbUtils.GetString(dt.Rows[0]["VAL7"]);
                    res.Val8 = DbUtils.GetString(dt.Rows[0]["VAL8"]);
                }
                else
                {
                    msg = "此接口参数未定义";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                msg = "查询接口参数异常:" + ex.Message;
                CommonService.LogHelper.Info(msg + ":" + ex.Message, "");
                return false;
            }
        }

        /// <summary>
        /// Builds the invoice request for one order into res, which must already exist with
        /// goodsItems and externalReferenceList created. Item lines are appended to whatever
        /// goodsItems already holds. When a stage rejects the order, msgInfo carries the reason,
        /// false is returned, and res may be left partly filled.
        /// </summary>
        public static bool GetTicketInfo(string orderNo, int storeId, string ddly, ref P_CreateInvoice res, out MsgInfo msgInfo)
        {
            StringBuilder sbSql = new StringBuilder();
            bool lOrderFromHis = false;
            object param = null;
            msgInfo = null;
            int tatalMoney = 0;
            int fdbh = -1;
            int kpMoney = 0;
            #region 查找主单
            try
            {
                sbSql.Length = 0;
                // Only orders with STATUS = 1 qualify, and the live POS_ORDER table is tried
                // first.
                sbSql.Append("SELECT XSJE,JSSJ,FDBH from POS_ORDER WHERE ORDERNO = " + DbHelper.ParamPrefix + "ORDERNO AND STATUS = 1 ");
                param = new { ORDERNO = orderNo };
                DataTable dtOrder = DbHelper.SelectAll(sbSql.ToString(), param);
                if (dtOrder != null && dtOrder.Rows.Count > 0)
                {
                    lOrderFromHis = false;
                    tatalMoney = DbUtils.GetMoney(dtOrder.Rows[0]["XSJE"]);
                    CommonService.LogHelper.Info("销售总金额：" + tatalMoney, "");
                    // The store number FDBH is later used as the SPXX filter and as the
                    // external reference location.
                    fdbh = DbUtils.GetInt(dtOrder.Rows[0]["FDBH"]);
                    // A non-positive sale total rejects the order. This check also keeps the later
                    // kpMoney / tatalMoney division away from zero.
                    if (tatalMoney <= 0)
                    {
                        msgInfo = ErrorMsg.E2002("GetTicketInfo", @"该订单不允许开票", TipsMsg.GetTipInfo("20016"));
                        return false;
                    }
                }
                else
                {
                    // Falls back to the history table SKTPOS_ORDER. Finding the order here sets
                    // lOrderFromHis, which switches the payment and item queries to their
                    // SKT-prefixed tables.
                    sbSql.Length = 0;
                    sbSql.Append("SELECT XSJE,JSSJ,FDBH from SKTPOS_ORDER WHERE ORDERNO = " + DbHelper.ParamPrefix + "ORDERNO AND STATUS = 1");
                    param = new { ORDERNO = orderNo };
                    DataTable dtOrderTemp = DbHelper.SelectAll(sbSql.ToString(), param);
                    if (dtOrderTemp != null && dtOrderTemp.Rows.Count > 0)
                    {
                        lOrderFromHis = true;
                        tatalMoney = DbUtils.GetMoney(dtOrderTemp.Rows[0]["XSJE"]);
                        CommonService.LogHelper.Info("历史销售总金额：" + tatalMoney, "");
                        fdbh = DbUtils.GetInt(dtOrderTemp.Rows[0]["FDBH"]);
                        if (tatalMoney <= 0)
                        {
                            msgInfo = ErrorMsg.E2002("GetTicketInfo", @"该订单不允许开票", TipsMsg.GetTipInfo("20016"));
                            return false;
                        }
                    }
                    else {
                        // An order missing from both tables gets the same rejection as a
                        // zero-total order.
                        msgInfo = ErrorMsg.E2002("GetTicketInfo", @"该订单不允许开票", TipsMsg.GetTipInfo("20016"));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E2002("GetTicketInfo_POS_ORDER 异常：" + ex.Message);
                CommonService.LogHelper.Info("GetTicketInfo_POS_ORDER 异常：" + ex.Message, "");
                return false;
            }
            #endregion
            #region 支付金额
            try {
                sbSql.Length = 0;
                // Sums only payments whose tender type in SKFS has KPBJ = 1. NVL makes an order
                // with no such payments yield 0 rather than NULL, and the check below rejects that
                // 0.
                sbSql.Append(" SELECT NVL(SUM(A.SKJE),0) AS TOTALMONEY");
                sbSql.Append(" FROM " + (lOrderFromHis ? "SKTORDER_PAY" : "ORDER_PAY") + " A ,SKFS F");
                sbSql.Append(" where F.KPBJ = 1 AND A.SKFS = F.CODE AND   A.ORDERNO = " + DbHelper.ParamPrefix + "ORDERNO");
                param = new { ORDERNO = orderNo };
                DataTable dtOrderPay = DbHelper.SelectAll(sbSql.ToString(), param);
                // If no row comes back, kpMoney stays 0 and the method carries on to the item
                // stage.
                if (dtOrderPay != null && dtOrderPay.Rows.Count > 0)
                {
                    kpMoney = DbUtils.GetMoney(dtOrderPay.Rows[0]["TOTALMONEY"]);
                    CommonService.LogHelper.Info("可开票总金额：" + kpMoney, "");
                    if (kpMoney <= 0)
                    {
                        msgInfo = ErrorMsg.E2002("GetTicketInfo", @"该订单可开票金额为零", TipsMsg.GetTipInfo("20016"));
                        return false;
                    }
                }
            } catch (Exception ex)
            {
                msgInfo = ErrorMsg.E2002("GetTicketInfo_ORDER_PAY异常：" + ex.Message);
                CommonService.LogHelper.Info("GetTicketInfo_ORDER_PAY异常：" + ex.Message, "");
                return false;
            }
            #endregion
            #region 商品项目
            try {
                sbSql.Length = 0;
                sbSql.Append(" SELECT  A.INX, A.SP_ID, A.XSSL, A.LSDJ, A.XSJE, A.YHJE, A.ZKJE ");
                sbSql.Append(" FROM " + (lOrderFromHis ? "SKTORDER_ITEM" : "ORDER_ITEM") + " A ");
                sbSql.Append(" where  A.ORDERNO = " + DbHelper.ParamPrefix + "ORDERNO");
                param = new { ORDERNO = orderNo };
                DataTable dtOrderItem = DbHelper.SelectAll(sbSql.ToString(), param);
                if (dtOrderItem != null && dtOrderItem.Rows.Count > 0)
                {
                    for (int i = 0; i < dtOrderItem.Rows.Count; i++)
                    {
                        GoodsItems goods = new GoodsItems();
                        // Each line starts with its net sale after discounts, e.g. XSJE 5000, YHJE
                        // 300 and ZKJE 200 give 4500. The allocation stage rescales this value.
                        goods.saleMoney = DbUtils.GetMoney(dtOrderItem.Rows[i]["XSJE"]) - DbUtils.GetMoney(dtOrderItem.Rows[i]["YHJE"]) - DbUtils.GetMoney(dtOrderItem.Rows[i]["ZKJE"]);
                        goods.quantity = DbUtils.GetDouble(dtOrderItem.Rows[i]["XSSL"]).ToString();
                        goods.count = DbUtils.GetDouble(dtOrderItem.Rows[i]["XSSL"]);
                        goods.preferentialPoliciesFlag = "1";
                        int spId = DbUtils.GetInt(dtOrderItem.Rows[i]["SP_ID"]);
                        sbSql.Length = 0;
                        // Product details are looked up per line within the order's store FDBH. A
                        // product missing from SPXX still adds its line, but without a code, name
                        // or tax rate, and an empty tax rate is later treated as 0.
                        sbSql.Append(" select SPCODE,NAME,TAXRATE,LSLBS,TAXTEXT from SPXX S  where S.SP_ID = " + DbHelper.ParamPrefix + "SP_ID and FDBH = " + DbHelper.ParamPrefix + "FDBH");
                        param = new { SP_ID = spId, FDBH = fdbh };
                        DataTable dtSp = DbHelper.SelectAll(sbSql.ToString(), param);
                        if (dtSp != null && dtSp.Rows.Count > 0)
                        {
                            goods.goodsCode = "106051299000000000001";
                            string TAXTEXT = DbUtils.GetString(dtSp.Rows[0]["TAXTEXT"]);
                            // With a TAXTEXT of X, the name becomes "*X*" followed by the product
                            // name. An empty TAXTEXT uses the fixed default category text instead,
                            // with no asterisks.
                            if (string.IsNullOrEmpty(TAXTEXT))
                            {
                                TAXTEXT = "日用杂品";
                            }
                            else
                            {
                                TAXTEXT = "*" + TAXTEXT + "*";
                            }
                            goods.name = TAXTEXT + DbUtils.GetString(dtSp.Rows[0]["NAME"]);
                            goods.zeroTaxFlag = DbUtils.GetString(dtSp.Rows[0]["LSLBS"]);
                            goods.taxRate = DbUtils.GetString(dtSp.Rows[0]["TAXRATE"]);
                        }
                        res.goodsItems.Add(goods);
                    }
                }
            }catch (Exception ex)
            {
                msgInfo = ErrorMsg.E2002("GetTicketInfo_ORDER_ITEM异常：" + ex.Message);
                CommonService.LogHelper.Info("GetTicketInfo_ORDER_ITEM异常：" + ex.Message, "");
                return false;
            }
            #endregion
            double allocateRate = 0;
            // Share of the order that may be invoiced, rounded to four places: XSJE 10000 with
            // invoiceable payments of 8000 gives 0.8.
            allocateRate = Math.Round((double)kpMoney / tatalMoney, 4);
            CommonService.LogHelper.Info("分摊比例：" + allocateRate, "");
            int saleMoneyTemp = 0;
            int totalTaxAmount = 0;
            double taxRate = 0;
            int netAmount = 0;
            int taxAmount = 0;
            try
            {
                for (int i = 0; i < res.goodsItems.Count; i++)
                {
                    GoodsItems goods = res.goodsItems[i];
                    // Every line but the last is scaled by allocateRate, and the last takes
                    // kpMoney minus the scaled lines so far, so rounding cannot make the line sum
                    // differ from kpMoney. Example: lines of 6000 and 4000 at 0.8 give 4800, then
                    // 8000 - 4800 = 3200. A single line receives all of kpMoney.
                    if (i == res.goodsItems.Count - 1)
                    {
                        saleMoneyTemp = kpMoney - saleMoneyTemp;
                        goods.saleMoney = saleMoneyTemp;
                        if (!string.IsNullOrEmpty(goods.taxRate))
                        {
                            taxRate = double.Parse(goods.taxRate);
                        }
                        else
                        {
                            taxRate =0;
                        }
                        // Backs tax out of the tax-inclusive amount. TAXRATE must parse as a
                        // fraction such as 0.13, and text that does not parse throws and is caught
                        // below. At 0.13, 3200 / 1.13 ≈ 2831.86 before RoundMoney, and the tax is
                        // 3200 minus that net amount.
                        netAmount = CommonUtils.RoundMoney(goods.saleMoney / (1 + taxRate));
                        CommonUtils.RoundMoney(netAmount / goods.count);
                        taxAmount = goods.saleMoney - netAmount;
                        goods.taxAmount = ((double)taxAmount / 100).ToString();
                    }
                    else
                    {
                        goods.saleMoney = CommonUtils.RoundMoney(goods.saleMoney * allocateRate);
                        saleMoneyTemp = saleMoneyTemp + goods.saleMoney;
                        if (!string.IsNullOrEmpty(goods.taxRate))
                        {
                            taxRate = double.Parse(goods.taxRate);
                        }
                        else
                        {
                            taxRate = 0;
                        }
                        netAmount = CommonUtils.RoundMoney(goods.saleMoney / (1 + taxRate));
                        CommonUtils.RoundMoney(netAmount / goods.count);
                        taxAmount = goods.saleMoney - netAmount;
                        goods.taxAmount = ((double)taxAmount/100).ToString();
                    }
                    // Amounts are held internally in hundredths and emitted as decimal text, so a
                    // net amount of 2832 becomes "28.32".
                    goods.amount = ((double)netAmount / 100).ToString();
                    totalTaxAmount = totalTaxAmount + taxAmount;
                }
                res.outTraceNo = "CY" + orderNo;
                // Because the line sale amounts sum to kpMoney, totalAmount equals the sum of line
                // net amounts and totalAmountWithTax equals kpMoney. With no lines, totalTaxAmount
                // is 0 and totalAmount is kpMoney.
                res.totalAmount = ((double)(kpMoney - totalTaxAmount) / 100).ToString();
                res.totalAmountWithTax = ((double)kpMoney / 100).ToString();
                res.totalTaxAmount = ((double)totalTaxAmount / 100).ToString();
                res.remark = "";
                res.skipRepeatFilter = true;
                ExternalReference refferTmp = new ExternalReference();
                // The external reference ties the invoice back to store FDBH and the order number.
                refferTmp.location = fdbh.ToString();
                refferTmp.reference = orderNo;
                res.externalReferenceList.Add(refferTmp);
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E2002("GetTicketInfo异常：" + ex.Message);
                CommonService.LogHelper.Info("GetTicketInfo异常：" + ex.Message, "");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records an O2O payment result through CommonProc.SavePayment_o2o under a generated order
        /// number. The fee fields of res must hold integer text: int.Parse runs outside any try, so
        /// bad values throw to the caller. When the save fails, the error is logged and msgInfo is
        /// cleared, so false comes back with a null message.
        /// </summary>
        public static bool  SavePaymentDetail(string tradeType, string channelType, string payCode, string sktno, string jlbh,R_Innner_Resp res,  out MsgInfo msgInfo)
        {
            msgInfo = null;
            // The order number is sktno, then jlbh right-padded with '0' to seven characters, then
            // the time as hhmmss on a 12-hour clock. For example, sktno "001" and jlbh "123" at
            // 15:15:22 give "0011230000031522". A jlbh longer than seven characters is kept whole.
            string orderNo = sktno + jlbh.PadRight(7, '0') + System.DateTime.Now.ToString("hhmmss");
            P_PosO2OPay param = new P_PosO2OPay();
            param.Orderno = orderNo;
            param.PayCode = payCode;
            param.PosId = sktno;
            param.ReceiptNo = jlbh;
            param.AppType = tradeType;
            param.BuyerCode = channelType;
            param.Guid = Guid.NewGuid().ToString("N");
            R_PosO2OPay saleResp = new R_PosO2OPay();
            saleResp.actTotalFee = int.Parse(res.ActTotalFee);
            saleResp.couponFee = int.Parse(res.CouponFee);
            saleResp.couponFee_Shop = int.Parse(res.CouponFee_Shop);
            saleResp.transactionId = res.TransactionId;
            saleResp.outTradeNo = res.OutTradeNo;
            bool dbRes = CommonProc.SavePayment_o2o(param, saleResp, ref msgInfo);
            if(!dbRes)
            {
                CommonService.LogHelper.Info("SavePayment_o2o失败：" + orderNo + ":"+msgInfo, "");
                msgInfo = null;
            }
            return dbRes;
        }
    }
}
