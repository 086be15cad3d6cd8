// 替身（stand-in）：代替宿主程序的公共库 CommonService，只含本插件调用的成员。
using CommonService.Utils.Db;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonService.Utils.Common
{
    public class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// retain 为 true 时只输出 names 中的成员，为 false 时去掉这些成员。
        /// </summary>
        public static string ToJson(object obj, bool retain, string[] names)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.ContractResolver = new MemberFilter(retain, names);
            return JsonConvert.SerializeObject(obj, settings);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        private class MemberFilter : DefaultContractResolver
        {
            private readonly bool retain;
            private readonly string[] names;

            public MemberFilter(bool retain, string[] names)
            {
                this.retain = retain;
                this.names = names;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                return base.CreateProperties(type, memberSerialization).Where(p => names.Contains(p.UnderlyingName) == retain).ToList();
            }
        }
    }

    public class CommonUtils
    {
        /// <summary>
        /// 四舍五入到整数（分）
        /// </summary>
        public static int RoundMoney(double money)
        {
            return (int)Math.Round(money, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// 每次调用写一行接口日志到 POS_INTERFACE_LOG。
        /// </summary>
        public static void SaveIntetfaceInfo(string type, string orderNo, string interfaceId, string interfaceName, string reqData, string resData, string errCode, string errMsg, int status, string traId)
        {
            DbHelper.Execute("INSERT INTO POS_INTERFACE_LOG (TYPE,ORDERNO,INTERFACEID,INTERFACENAME,REQDATA,RESDATA,ERRCODE,ERRMSG,STATUS,TRAID)"
                + " VALUES (@type,@orderNo,@interfaceId,@interfaceName,@reqData,@resData,@errCode,@errMsg,@status,@traId)",
                new { type, orderNo, interfaceId, interfaceName, reqData, resData, errCode, errMsg, status, traId });
        }
    }
}
