// 替身（stand-in）：代替宿主程序的公共库 CommonService，只含本插件调用的成员。
namespace CommonService.PubData
{
    /// <summary>
    /// 返回给宿主的提示信息
    /// </summary>
    public class MsgInfo
    {
        public string msg;
    }

    public class ErrorMsg
    {
        /// <summary>
        /// 入参错误
        /// </summary>
        public static MsgInfo E2001(string msg)
        {
            return new MsgInfo { msg = msg };
        }

        /// <summary>
        /// 业务处理失败
        /// </summary>
        public static MsgInfo E2002(string msg)
        {
            return new MsgInfo { msg = msg };
        }

        /// <summary>
        /// 业务处理失败：函数名、原因与提示
        /// </summary>
        public static MsgInfo E2002(string func, string msg, string tip)
        {
            return new MsgInfo { msg = func + "：" + msg + tip };
        }
    }

    public class TipsMsg
    {
        /// <summary>
        /// 宿主的提示表不在此处，只给出提示码。
        /// </summary>
        public static string GetTipInfo(string code)
        {
            return "[" + code + "]";
        }
    }

    /// <summary>
    /// 订单状态
    /// </summary>
    public enum OrderState
    {
        OS_Waiting_Pay,
        OS_Failure,
        OS_Completed
    }

    /// <summary>
    /// 聚合支付记录入参
    /// </summary>
    public class P_PosO2OPay
    {
        public string Orderno { get; set; }
        public string PayCode { get; set; }
        public string PosId { get; set; }
        public string ReceiptNo { get; set; }
        public string AppType { get; set; }
        public string BuyerCode { get; set; }
        public string Guid { get; set; }
    }

    /// <summary>
    /// 聚合支付结果，金额单位为分
    /// </summary>
    public class R_PosO2OPay
    {
        public int actTotalFee;
        public int couponFee;
        public int couponFee_Shop;
        public string transactionId;
        public string outTradeNo;
    }
}
