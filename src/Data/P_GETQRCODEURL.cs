/*
 * Request shared by the PosBussiness operations. OrderNo picks the order, OrderNo_old overrides it
 * in status queries, and ddly goes to GetTicketInfo.
 */
using Newtonsoft.Json;

namespace CYInterface_DZFP_LANVOVIO.Data
{
    public class P_GETQRCODEURL : BaseRequest
    {
        //订单号
        private string orderNo;
        [JsonProperty(PropertyName = "orderNo")]
        public string OrderNo { get { return orderNo; } set { orderNo = value; } }
        private string orderNo_old;
        [JsonProperty(PropertyName = "orderNo_old")]
        public string OrderNo_old { get { return orderNo_old; } set { orderNo_old = value; } }

        public string ddly;

    }
}
