/*
 * Drives PosProc.General end to end against a PlatformServer on a free loopback port, with row 809
 * of the test database's POS_INTERFACE pointed at it. xUnit builds one PlatformFixture for the
 * whole class, so every test shares the server's in-memory invoices and tokens; the tests that add
 * orders therefore use distinct order numbers. A typical test adds a paid order through
 * TestDb.AddOrder and asks General for GETQRCODEURL to get a pending invoice. It may then claim
 * the invoice by fetching its QR code URL, and it checks the outcome through QUERYINVOICE or the
 * POS_INTERFACE_LOG rows.
 */
using CommonService.PubData;
using CYInterface_DZFP_LANVOVIO.Data;
using CYInterface_DZFP_LANVOVIO.Proc;
using InvoicePlatform;
using System.Data;
using System.Net;
using System.Net.Sockets;

namespace CYInterface_DZFP_LANVOVIO.Tests
{
    /// <summary>
    /// 平台替身在空闲端口上运行，接口 809 的 URL 与 VAL8 指向它。
    /// </summary>
    public class PlatformFixture : IDisposable
    {
        /// <summary>
        /// Given both to the server, which hands out tokens only for this client_secret, and to
        /// VAL8 of row 809.
        /// </summary>
        public const string Secret = "test-secret";
        public PlatformServer Server { get; }

        public PlatformFixture()
        {
            // Port 0 makes the system pick a free loopback port; the probe is stopped at once so
            // PlatformServer can listen on that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Server = new PlatformServer(port, Secret);
            // Touching TestDb first runs its static constructor, which rebuilds pos_test and
            // points POS_DB at it, so this update lands in the test database before any test runs.
            TestDb.Exec("UPDATE POS_INTERFACE SET URL = @url, VAL8 = @secret WHERE ID = @id", new { url = Server.BaseUrl, secret = Secret, id = 809 });
        }

        public void Dispose()
        {
            // Closing the listener makes the server's waiting GetContextAsync throw, which ends
            // its Serve loop.
            Server.Dispose();
        }
    }

    public class InvoiceJobTests : IClassFixture<PlatformFixture>
    {
        private readonly PlatformFixture platform;

        public InvoiceJobTests(PlatformFixture platform)
        {
            this.platform = platform;
        }

        /// <summary>
        /// Every request carries tradeType, orderNo and orderNo_old, the last null unless given;
        /// the assertion shows the refusal message when success differs from expected, and the cast
        /// assumes each answer used here is an R_GETQRCODEURL or null.
        /// </summary>
        private static R_GETQRCODEURL General(string tradeType, string orderNo, string orderNo_old = null, bool expected = true)
        {
            bool ok = PosProc.General(new { tradeType, orderNo, orderNo_old }, out object res, out MsgInfo msg);
            Assert.True(expected == ok, msg?.msg);
            return (R_GETQRCODEURL)res;
        }

        /// <summary>
        /// 已付款的两项订单，取得待开发票的二维码
        /// </summary>
        private static R_GETQRCODEURL PendingInvoice(string orderNo)
        {
            // All 100 yuan is paid with method 01, which counts toward the invoice, over products
            // 1 and 2 at 60 and 40 yuan without discount.
            TestDb.AddOrder(orderNo, false, 100m, new[] { ("01", 100m) }, new[] { (1, 60m, 0m), (2, 40m, 0m) });
            return General("GETQRCODEURL", orderNo);
        }

        private static void Claim(R_GETQRCODEURL pending)
        {
            using HttpClient client = new HttpClient();
            // The URL leads to the server's claim/ path, which issues and numbers the pending
            // invoice; when no pending invoice has that transactionId the server answers 404,
            // which fails the test here.
            client.GetAsync(pending.QrCodeUrl).Result.EnsureSuccessStatusCode();
        }

        [Fact]
        public void GetQrCodeUrl_GivesClaimUrlAndLogsPendingAndFinalRow()
        {
            R_GETQRCODEURL res = PendingInvoice("Q1");

            Assert.StartsWith(platform.Server.BaseUrl + "claim/", res.QrCodeUrl);
            // The platform's outTraceNo is the order number prefixed with CY.
            Assert.Equal("CYQ1", res.Out_trade_no);
            // Rows are read in ID order; the test expects exactly two for the order, STATUS -1
            // first and 1 last, sharing one TRAID.
            var log = TestDb.Select("SELECT STATUS, TRAID FROM POS_INTERFACE_LOG WHERE ORDERNO = @orderNo ORDER BY ID", new { orderNo = "Q1" }).Rows.Cast<DataRow>().ToList();
            Assert.Equal(new[] { -1, 1 }, log.Select(r => (int)r["STATUS"]));
            Assert.Equal(log[0]["TRAID"], log[1]["TRAID"]);
        }

        [Fact]
        public void QueryInvoice_ShowsClaimedInvoiceAsIssued()
        {
            Claim(PendingInvoice("Q2"));

            Assert.Equal("已开具", General("QUERYINVOICE", "Q2").InvoiceStatus);
        }

        [Fact]
        public void VoidWait_VoidsPendingInvoiceOnce()
        {
            PendingInvoice("Q3");

            // VOIDWAIT is given the platform's outTraceNo CYQ3, not the order number Q3 that
            // QUERYINVOICE takes below.
            General("VOIDWAIT", "CYQ3");

            Assert.Equal("已作废", General("QUERYINVOICE", "Q3").InvoiceStatus);
            // The second call must fail because the server voids only invoices still pending, and
            // this one is already 已作废.
            General("VOIDWAIT", "CYQ3", expected: false);
        }

        [Fact]
        public void Issue_ReversesIssuedInvoiceWithRedInvoice()
        {
            Claim(PendingInvoice("Q4"));

            // R4 is the refund order and Q4 the old one; the server reverses only an issued
            // invoice whose code and number the request names and numbers the red invoice at once,
            // so the answer shows 已开具.
            Assert.Equal("已开具", General("ISSUE", "R4", "Q4").InvoiceStatus);

            Assert.Equal("已冲红", General("QUERYINVOICE", "Q4").InvoiceStatus);

            // 没有原单号时按本单号查询，红票也记在本单号下
            Claim(PendingInvoice("Q7"));
            General("ISSUE", "Q7");
            // Reads the request body logged by the successful (STATUS 1) ISSUE call; the interface
            // name must match the logged text exactly.
            string sent = (string)TestDb.Select("SELECT REQDATA FROM POS_INTERFACE_LOG WHERE ORDERNO = @orderNo AND INTERFACENAME = @name AND STATUS = 1", new { orderNo = "Q7", name = "星联发票接口：ISSUE" }).Rows[0]["REQDATA"];
            Assert.Contains("\"outTraceNo\":\"CYQ7\"", sent);
        }

        [Fact]
        public void Issue_VoidsPendingInvoice()
        {
            PendingInvoice("Q5");

            // Q5 was never claimed, so nothing is issued; the test expects ISSUE to succeed and
            // leave the pending invoice voided instead.
            General("ISSUE", "R5", "Q5");

            Assert.Equal("已作废", General("QUERYINVOICE", "Q5").InvoiceStatus);

            PendingInvoice("Q8");
            General("ISSUE", "Q8");
            Assert.Equal("已作废", General("QUERYINVOICE", "Q8").InvoiceStatus);
        }

        [Fact]
        public void Issue_LetsRefundPassWithoutInvoice()
        {
            // No order or invoice exists for Q6, yet ISSUE is expected to succeed with a null
            // result.
            Assert.Null(General("ISSUE", "R6", "Q6"));
        }

        [Fact]
        public void WrongClientSecret_IsRefusedWithPlatformAnswer()
        {
            // The server's Token answers 401 for a wrong client_secret, and the test expects that
            // code in the message; the finally block restores the secret because row 809 serves
            // the whole class.
            TestDb.Exec("UPDATE POS_INTERFACE SET VAL8 = @secret WHERE ID = @id", new { secret = "wrong", id = 809 });
            try
            {
                Assert.False(PosProc.General(new { tradeType = "QUERYINVOICE", orderNo = "Q1" }, out _, out MsgInfo msg));
                Assert.Contains("401", msg.msg);
            }
            finally
            {
                TestDb.Exec("UPDATE POS_INTERFACE SET VAL8 = @secret WHERE ID = @id", new { secret = PlatformFixture.Secret, id = 809 });
            }
        }
    }
}
