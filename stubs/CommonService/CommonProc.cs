// 替身（stand-in）：代替宿主程序的公共库 CommonService，只含本插件调用的成员。
using CommonService.PubData;
using CommonService.Utils.Db;
using System;

namespace CommonService.CommonProc
{
    public class CommonProc
    {
        /// <summary>
        /// 写一条支付记录到 POS_O2OPAY；失败时返回 false，原因在 msgInfo。
        /// </summary>
        public static bool SavePayment_o2o(P_PosO2OPay param, R_PosO2OPay res, ref MsgInfo msgInfo)
        {
            try
            {
                DbHelper.Execute("INSERT INTO POS_O2OPAY (ORDERNO,PAYCODE,POSID,RECEIPTNO,APPTYPE,BUYERCODE,GUID,ACTTOTALFEE,COUPONFEE,COUPONFEE_SHOP,TRANSACTIONID,OUTTRADENO)"
                    + " VALUES (@Orderno,@PayCode,@PosId,@ReceiptNo,@AppType,@BuyerCode,@Guid,@ActTotalFee,@CouponFee,@CouponFee_Shop,@TransactionId,@OutTradeNo)",
                    new
                    {
                        param.Orderno, param.PayCode, param.PosId, param.ReceiptNo, param.AppType, param.BuyerCode, param.Guid,
                        ActTotalFee = res.actTotalFee, CouponFee = res.couponFee, CouponFee_Shop = res.couponFee_Shop,
                        TransactionId = res.transactionId, OutTradeNo = res.outTradeNo
                    });
                return true;
            }
            catch (Exception ex)
            {
                msgInfo = ErrorMsg.E2002("保存支付记录失败:" + ex.Message);
                return false;
            }
        }
    }
}
