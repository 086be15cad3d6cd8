// 在线发票平台的替身（stand-in）：dotnet run --project stubs/InvoicePlatform -- PORT SECRET
using InvoicePlatform;

if (args.Length != 2 || !int.TryParse(args[0], out int port))
{
    Console.Error.WriteLine("用法: InvoicePlatform PORT SECRET");
    return 2;
}
using PlatformServer server = new PlatformServer(port, args[1]);
Console.WriteLine("发票平台替身已启动: " + server.BaseUrl);
Thread.Sleep(Timeout.Infinite);
return 0;
