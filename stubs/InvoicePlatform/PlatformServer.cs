// 在线发票平台的替身（stand-in）：在 http://127.0.0.1:PORT/ 上以 JSON 应答插件调用的接口，
// 令牌只发给正确的 client_secret，发票只存在内存里（按 vendorNo + outTraceNo 查找，先开的在前）。
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Text;

namespace InvoicePlatform
{
    public class PlatformServer : IDisposable
    {
        private const string Pending = "待开未过期";
        private const string Issued = "已开具";
        private const string Voided = "已作废";

        private readonly HttpListener listener = new HttpListener();
        private readonly string secret;
        private readonly HashSet<string> tokens = new HashSet<string>();
        private readonly List<JObject> invoices = new List<JObject>();
        private int invoiceNo;

        public string BaseUrl { get; }

        public PlatformServer(int port, string secret)
        {
            this.secret = secret;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose()
        {
            listener.Close();
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                int status;
                JObject answer;
                try
                {
                    (status, answer) = Handle(ctx.Request);
                }
                catch (Exception ex)
                {
                    (status, answer) = Refuse(400, "请求无法处理:" + ex.Message);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Formatting.None));
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        private (int, JObject) Handle(HttpListenerRequest request)
        {
            string path = request.Url.AbsolutePath.TrimStart('/');
            if (path.StartsWith("claim/"))
            {
                return Claim(path.Substring("claim/".Length));
            }
            string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            JObject req = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
            if (path == "api/oauth/token")
            {
                return Token(req);
            }
            string auth = request.Headers["authorization"] ?? "";
            if (!auth.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) || !tokens.Contains(auth.Substring(7)))
            {
                return Refuse(401, "令牌无效");
            }
            switch (path)
            {
                case "v2/invoice/wait-issue": return WaitIssue(req);
                case "v2/invoice/query": return (200, new JObject { ["invoiceList"] = new JArray(OfOrder(req).ToArray()) });
                case "v2/invoice/void-wait": return VoidWait(req);
                case "v2/invoice/issue": return Issue(req);
                default: return Refuse(404, "没有此接口:" + path);
            }
        }

        private (int, JObject) Token(JObject req)
        {
            if ((string)req["grant_type"] != "client_credentials" || (string)req["client_secret"] != secret)
            {
                return Refuse(401, "client_secret 错误");
            }
            string token = Guid.NewGuid().ToString("N");
            tokens.Add(token);
            return (200, new JObject { ["access_token"] = token, ["token_type"] = "bearer", ["expires_in"] = 7200 });
        }

        /// <summary>
        /// 待开发票：同一订单的待开或已作废发票被替换，已开具的拒绝。
        /// </summary>
        private (int, JObject) WaitIssue(JObject req)
        {
            List<JObject> same = OfOrder(req).ToList();
            if (same.Any(i => (string)i["invoiceStatus"] != Pending && (string)i["invoiceStatus"] != Voided))
            {
                return Refuse(409, "该订单已开票:" + req["outTraceNo"]);
            }
            invoices.RemoveAll(same.Contains);
            JObject invoice = NewInvoice(req);
            invoice["qrCodeUrl"] = BaseUrl + "claim/" + invoice["transactionId"];
            invoice["expirationDate"] = DateTime.Now.AddDays(30).ToString("yyyy-MM-dd HH:mm:ss");
            return (200, new JObject
            {
                ["transactionId"] = invoice["transactionId"],
                ["qrCodeUrl"] = invoice["qrCodeUrl"],
                ["expirationDate"] = invoice["expirationDate"],
                ["outTraceNo"] = invoice["outTraceNo"]
            });
        }

        /// <summary>
        /// 顾客扫码领取：待开发票开具，编上发票代码与号码。
        /// </summary>
        private (int, JObject) Claim(string transactionId)
        {
            JObject invoice = invoices.FirstOrDefault(i => (string)i["transactionId"] == transactionId && (string)i["invoiceStatus"] == Pending);
            if (invoice == null)
            {
                return Refuse(404, "没有待开发票:" + transactionId);
            }
            Number(invoice);
            return (200, invoice);
        }

        private (int, JObject) VoidWait(JObject req)
        {
            JObject invoice = OfOrder(req).FirstOrDefault(i => (string)i["invoiceStatus"] == Pending);
            if (invoice == null)
            {
                return Refuse(404, "没有待开发票:" + req["outTraceNo"]);
            }
            invoice["invoiceStatus"] = Voided;
            return (200, new JObject { ["returnMsg"] = "作废成功" });
        }

        /// <summary>
        /// 红字开票：原发票变为已冲红，红票记在其后。
        /// </summary>
        private (int, JObject) Issue(JObject req)
        {
            JObject original = (string)req["issueType"] != "1" ? null : invoices.FirstOrDefault(i => (string)i["vendorNo"] == (string)req["vendorNo"] && (string)i["invoiceStatus"] == Issued
                && (string)i["invoiceCode"] == (string)req.SelectToken("readInvoice.originalInvoiceCode")
                && (string)i["invoiceNo"] == (string)req.SelectToken("readInvoice.originalInvoiceNo"));
            if (original == null)
            {
                return Refuse(400, "没有可冲红的发票");
            }
            original["invoiceStatus"] = "已冲红";
            JObject red = NewInvoice(req);
            Number(red);
            return (200, red);
        }

        private JObject NewInvoice(JObject req)
        {
            JObject invoice = (JObject)req.DeepClone();
            invoice["transactionId"] = Guid.NewGuid().ToString("N");
            invoice["invoiceStatus"] = Pending;
            invoices.Add(invoice);
            return invoice;
        }

        private void Number(JObject invoice)
        {
            invoice["invoiceStatus"] = Issued;
            invoice["invoiceCode"] = "000000000000";
            invoice["invoiceNo"] = (++invoiceNo).ToString("D8");
        }

        private IEnumerable<JObject> OfOrder(JObject req)
        {
            return invoices.Where(i => (string)i["vendorNo"] == (string)req["vendorNo"] && (string)i["outTraceNo"] == (string)req["outTraceNo"]);
        }

        private static (int, JObject) Refuse(int status, string msg)
        {
            return (status, new JObject { ["returnMsg"] = msg });
        }
    }
}
