/*
 * Checks that PosProc.General refuses malformed requests with a null result and a fixed message,
 * and that two helpers turn a sorted dictionary into a query string and a channel into its name.
 */
using CommonService.PubData;
using CYInterface_DZFP_LANVOVIO.InnerData;
using CYInterface_DZFP_LANVOVIO.Proc;
using CYInterface_DZFP_LANVOVIO.Utils;

namespace CYInterface_DZFP_LANVOVIO.Tests
{
    public class PosProcTests
    {
        [Theory]
        [InlineData("not an object", "入参转化失败")]
        [InlineData(null, "接口类型错误")]
        [InlineData("issue", "不支持此交易类型")]
        public void General_RefusesBadRequests(string tradeType, string expected)
        {
            // The sentinel value is passed as the request itself, a plain string instead of an
            // object with tradeType and orderNo.
            object request = tradeType == "not an object" ? tradeType : new { tradeType, orderNo = "1" };

            Assert.False(PosProc.General(request, out object res, out MsgInfo msg));
            Assert.Null(res);
            Assert.Equal(expected, msg.msg);
        }

        [Fact]
        public void Helpers_LinkStringAndChannelType()
        {
            // SortedDictionary orders its keys, so b, added first, still comes after a; an empty
            // dictionary gives an empty string.
            Assert.Equal("a=1&b=2", WebUtils.CreateLinkString(new SortedDictionary<string, string> { ["b"] = "2", ["a"] = "1" }));
            Assert.Equal("", WebUtils.CreateLinkString(new SortedDictionary<string, string>()));
            Assert.Equal("WECHAT", CommonData.GetChannelType(ChannelType.CT_WX));
            // CT_YLEWM is expected to map to an empty string.
            Assert.Equal("", CommonData.GetChannelType(ChannelType.CT_YLEWM));
        }
    }
}
