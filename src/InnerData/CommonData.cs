/*
 * Shared constants and message carriers for the interface: trade-type and interface codes, a
 * mapping from the payment-channel enum to platform channel names, and two property bags for an
 * internal request and an internal response. PosProc.General compares a request's tradeType
 * against the INTERFACE_ codes to choose a handler. PosDBProc.SavePaymentDetail reads the
 * response's fee and trade-number properties when recording a payment. Every property, amounts
 * included, is stored as a string.
 */
using CommonService.Utils.Common;
using CommonService.Utils.Db;
using System.Data.Common;
using System;
using System.Security.Cryptography;
using CommonService.PubData;
using CommonService;

namespace CYInterface_DZFP_LANVOVIO.InnerData
{
    public class CommonData
    {
        /// <summary>
        /// 【交易类型说明】支付 
        /// </summary>
        public const String TRADETYPE_SALE = "SALE";
        /// <summary>
        /// 【交易类型说明】支付查询
        /// </summary>
        public const String TRADETYPE_QUERY = "SALEQUERY";
        /// <summary>
        /// 【交易类型说明】退货 
        /// </summary>
        public const String TRADETYPE_REFUND = "REFUND";
        /// <summary>
        /// 【交易类型说明】退货查询
        /// </summary>
        public const String TRADETYPE_REFUNDQUERY = "REFUNDQUERY";

        /// <summary>
        /// These codes are compared exactly and case-sensitively against the incoming tradeType by
        /// PosProc.General. A new code is only reachable once a branch there handles it.
        /// </summary>
        public const string INTERFACE_GETQRCODEURL = "GETQRCODEURL";
        public const string INTERFACE_QUERYINVOICE = "QUERYINVOICE";
        public const string INTERFACE_VOIDWAIT = "VOIDWAIT";
        public const string INTERFACE_ISSUE = "ISSUE";

        /// <summary>
        /// Maps a channel enum to its platform name. Any value not listed, such as CT_YLEWM, which
        /// PosProc.MakeResponse passes in, yields an empty string.
        /// </summary>
        public static string GetChannelType(ChannelType channelType)
        {
            switch (channelType)
            {
                case ChannelType.CT_BANK://银行卡
                    return "BANK";
                case ChannelType.CT_WX://微信支付
                    return "WECHAT";
                case ChannelType.CT_ZFB: //支付宝支付
                    return "ALIPAY";
                case ChannelType.CT_OTHERS: //其他
                    return "OTHER";
                default:
                    return "";
            }
        }

    }

    /// <summary>
    /// 系统内部请求报文
    /// </summary>
    public class P_Innner_Request
    {
        //交易通道接口ID
        private string interfaceId;
        public string InterfaceId
        {
            get { return interfaceId; }
            set { interfaceId = value; }
        }

        //交易类型
        private string tradeType;
        public string TradeType
        {
            get { return tradeType; }
            set { tradeType = value; }
        }
        private string sktno;
        /// <summary>
        /// Terminal number. Together with Jlbh it forms the front of the order number built by
        /// SavePaymentDetail.
        /// </summary>
        public string Sktno
        {
            get { return sktno; }
            set { sktno = value; }
        }
        private string jlbh;
        /// <summary>
        /// Receipt number, right-padded with '0' to seven characters when placed in that order
        /// number.
        /// </summary>
        public string Jlbh
        {
            get { return jlbh; }
            set { jlbh = value; }
        }
        private string operator1;
        public string Operator1
        {
            get { return operator1; }
            set { operator1 = value; }
        }

        /// <summary>
        /// 商户订单号
        /// </summary>
        private string outTradeNo;
        public string OutTradeNo
        {
            get { return outTradeNo; }
            set { outTradeNo = value; }
        }
        private string totalFee;
        public string TotalFee
        {
            get { return totalFee; }
            set { totalFee = value; }
        }
        private string buyerCode;
        public string BuyerCode
        {
            get { return buyerCode; }
            set { buyerCode = value; }
        }
        private string attach;
        public string Attach
        {
            get { return attach; }
            set { attach = value; }
        }
        private string storeId;
        public string StoreId
        {
            get { return storeId; }
            set { storeId = value; }
        }
        private string refundNo;
        public string RefundNo
        {
            get { return refundNo; }
            set { refundNo = value; }
        }
        private string skfs;
        /// <summary>
        /// Tender code, which MakeResponse passes to SavePaymentDetail as the pay code.
        /// </summary>
        public string Skfs
        {
            get { return skfs; }
            set { skfs = value; }
        }
    }

    /// <summary>
    /// 系统内部应答报文
    /// </summary>
    public class R_Innner_Resp
    {
        private string returnCode;
        /// <summary>
        /// Remote return code as text. On a failed trade it holds the error code instead.
        /// </summary>
        public string ReturnCode
        {
            get { return returnCode; }
            set { returnCode = value; }
        }

        private string returnMsg;
        public string ReturnMsg
        {
            get { return returnMsg; }
            set { returnMsg = value; }
        }

        private string status;
        /// <summary>
        /// Holds an OrderState value as its integer text, or "0" when the remote return_code is not
        /// 10000.
        /// </summary>
        public string Status
        {
            get { return status; }
            set { status = value; }
        }

        private string outTradeNo;
        public string OutTradeNo
        {
            get { return outTradeNo; }
            set { outTradeNo = value; }
        }

        private string transactionId;
        public string TransactionId
        {
            get { return transactionId; }
            set { transactionId = value; }
        }
        /// <summary>
        /// 订单时间 yyyymmddhhmmss
        /// </summary>
        private string orderTime;
        public string OrderTime
        {
            get { return orderTime; }
            set { orderTime = value; }
        }

        private string payTime;
        public string PayTime
        {
            get { return payTime; }
            set { payTime = value; }
        }

        private string merchantId;
        public string MerchantId
        {
            get { return merchantId; }
            set { merchantId = value; }
        }

        private string merchantName;

        public string MerchantName
        {
            get { return merchantName; }
            set { merchantName = value; }
        }

        private string actTotalFee;

        /// <summary>
        /// ActTotalFee, CouponFee and CouponFee_Shop must hold integer text, because
        /// SavePaymentDetail parses them with int.Parse and throws otherwise.
        /// </summary>
        public string ActTotalFee
        {
            get { return actTotalFee; }
            set { actTotalFee = value; }
        }

        private string couponFee;

        public string CouponFee
        {
            get { return couponFee; }
            set { couponFee = value; }
        }

        private string couponFee_Shop;

        public string CouponFee_Shop
        {
            get { return couponFee_Shop; }
            set { couponFee_Shop = value; }
        }

        private string channelTradeNo;
        public string ChannelTradeNo
        {
            get { return channelTradeNo; }
            set { channelTradeNo = value; }
        }
        private string channelType;
        /// <summary>
        /// Channel name set by MakeResponse, taken either from GetChannelType or from the raw pay
        /// type when it is not recognised.
        /// </summary>
        public string ChannelType
        {
            get { return channelType; }
            set { channelType = value; }
        }

    }
}
