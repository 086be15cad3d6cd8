// 替身（stand-in）：代替宿主程序的公共库 CommonService，只含本插件调用的成员。
using System;

namespace CommonService
{
    /// <summary>
    /// 日志：每条写一行到标准错误。
    /// </summary>
    public class LogHelper
    {
        public static void Info(string msg, string name)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + name + "] " + msg);
        }
    }
}
