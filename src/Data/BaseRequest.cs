/*
 * Holds the common fields of an outbound platform request: interface and trade type, store
 * identity, access key and signature.
 */
namespace CYInterface_DZFP_LANVOVIO.Data
{
    public class BaseRequest
    {
        //接口类型，参考下方 【接口类型说明】
        public string interfaceId;
        //交易类型，参考下方 【交易类型说明】
        public string tradeType;
        //门店标识，对接平台时由非税平台统一分配门店标识
        public string accessid;
        //密钥字符串，平台生成后提供,需加密传输
        public string accesskey;
        //签名数据，具体生成算法参见【签名数据生成算法】，签名字段MD5加密后传输
        public string sign;
        //门店标识，对应平台的门店标识
        public string storeId;
    }
}
