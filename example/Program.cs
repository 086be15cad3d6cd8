// 宿主程序（POS）的替身，只做宿主的那一步：把一条 JSON 请求交给 PosProc.General，
// 成功时打印应答的 JSON（退出码 0），失败时打印 msgInfo.msg（退出码 1）。
// dotnet run --project example -- '{"tradeType":"GETQRCODEURL","orderNo":"1001"}'
using CommonService.PubData;
using CommonService.Utils.Common;
using CYInterface_DZFP_LANVOVIO.Proc;
using Newtonsoft.Json.Linq;
using System;

if (PosProc.General(JToken.Parse(args[0]), out object res, out MsgInfo msgInfo))
{
    Console.WriteLine(JsonHelper.ToJson(res));
    return 0;
}
Console.WriteLine(msgInfo.msg);
return 1;
