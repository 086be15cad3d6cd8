/*
 * Enums for payment channels and trade results. Each ChannelType carries its text code in a
 * Description attribute, and TradeStatus counts up from TS_FAILED = 0, so TS_UNKNOWN is 3.
 */
using System.ComponentModel;

namespace CYInterface_DZFP_LANVOVIO.InnerData
{
    /// <summary>
    /// 支付渠道类型
    /// </summary>
    public enum ChannelType
    {
        [Description("WECHAT")]
        CT_WX = 1,
        [Description("ALIPAY")]
        CT_ZFB = 2,
        [Description("YLEWM")]
        CT_YLEWM = 3,
        [Description("BANK")]
        CT_BANK = 4,
        [Description("OTHER")]
        CT_OTHERS =5
    }

    /// <summary>
    /// 支付结果状态
    /// </summary>
    public enum TradeStatus
    {
        TS_FAILED = 0,
        TS_SUCCESS,
        TS_NEEDQUERY,
        TS_UNKNOWN
    }
}
