/*
 * Checks PosDBProc against rows that TestDb writes into pos_test. GetTicketInfo must turn an order
 * into an invoice request, sharing the invoiceable part of the payment over the items and
 * splitting out tax, while SavePaymentDetail must write a POS_O2OPAY row. Item amounts are
 * compared as integer fen, totals and tax as yuan strings.
 */
using CommonService.PubData;
using CYInterface_DZFP_LANVOVIO.Data;
using CYInterface_DZFP_LANVOVIO.DBProc;
using CYInterface_DZFP_LANVOVIO.InnerData;

namespace CYInterface_DZFP_LANVOVIO.Tests
{
    public class PosDBProcTests
    {
        /// <summary>
        /// Each test starts from a fresh P_CreateInvoice passed by ref, with the same -1 and
        /// empty-string arguments.
        /// </summary>
        private static bool GetTicketInfo(string orderNo, out P_CreateInvoice invoice, out MsgInfo msg)
        {
            invoice = new P_CreateInvoice();
            return PosDBProc.GetTicketInfo(orderNo, -1, "", ref invoice, out msg);
        }

        [Fact]
        public void GetTicketInfo_SharesInvoiceableAmountOverItemsAndSplitsTax()
        {
            // 100 元中购物券 50 元不开票，比例 0.5；第一项 (12.05-2)*0.5 = 5.025 进位为 5.03，末项取余 44.97
            TestDb.AddOrder("T1", false, 100m, new[] { ("01", 50m), ("05", 50m) }, new[] { (1, 12.05m, 2m), (2, 89.95m, 0m) });

            Assert.True(GetTicketInfo("T1", out P_CreateInvoice invoice, out _));

            // The last item takes the remainder so the items add up exactly: 503 + 4497 = 5000
            // fen, whereas rounding 89.95 * 0.5 = 44.975 would give 4498 and a total of 5001.
            Assert.Equal(new[] { 503, 4497 }, invoice.goodsItems.Select(g => g.saleMoney));
            // Product 1 has TAXTEXT 日用品, which appears between asterisks before its name; product
            // 2 has none and is expected without asterisks.
            Assert.Equal(new[] { "*日用品*牙膏", "日用杂品毛巾" }, invoice.goodsItems.Select(g => g.name));
            // 503/1.13 = 445，税 58；4497/1.06 = 4242，税 255
            Assert.Equal(new[] { "4.45", "42.42" }, invoice.goodsItems.Select(g => g.amount));
            Assert.Equal(new[] { "0.58", "2.55" }, invoice.goodsItems.Select(g => g.taxAmount));
            // Totals are in yuan without trailing zeros: tax 0.58 + 2.55 = 3.13 and net 4.45 +
            // 42.42 = 46.87, together 50.
            Assert.Equal("50", invoice.totalAmountWithTax);
            Assert.Equal("3.13", invoice.totalTaxAmount);
            Assert.Equal("46.87", invoice.totalAmount);
            Assert.Equal("CYT1", invoice.outTraceNo);
        }

        [Fact]
        public void GetTicketInfo_ReadsHistoryTablesWhenOrderIsNotCurrent()
        {
            // With history set, the order exists only in the SKT tables.
            TestDb.AddOrder("T2", true, 20m, new[] { ("01", 20m) }, new[] { (2, 20m, 0m) });

            Assert.True(GetTicketInfo("T2", out P_CreateInvoice invoice, out _));

            Assert.Equal("20", invoice.totalAmountWithTax);
            // 2000 fen at rate 0.06: 2000 / 1.06 = 1886.79, rounded to 1887, which leaves tax 113.
            Assert.Equal("1.13", Assert.Single(invoice.goodsItems).taxAmount);
        }

        [Fact]
        public void GetTicketInfo_RefusesMissingOrderAndZeroInvoiceableAmount()
        {
            // T3 is paid wholly with method 05, which KPBJ 0 excludes, so its invoiceable amount
            // is zero; T404 is never added.
            TestDb.AddOrder("T3", false, 30m, new[] { ("05", 30m) }, new[] { (1, 30m, 0m) });

            Assert.False(GetTicketInfo("T404", out _, out MsgInfo missing));
            Assert.Contains("该订单不允许开票", missing.msg);
            Assert.False(GetTicketInfo("T3", out _, out MsgInfo zero));
            Assert.Contains("该订单可开票金额为零", zero.msg);
        }

        [Fact]
        public void SavePaymentDetail_WritesPaymentRow()
        {
            // The fees arrive as strings and are expected as the integers 100 and 5 in the row.
            R_Innner_Resp resp = new R_Innner_Resp { ActTotalFee = "100", CouponFee = "5", CouponFee_Shop = "0", TransactionId = "TX1", OutTradeNo = "OT1" };

            Assert.True(PosDBProc.SavePaymentDetail("SALE", "WECHAT", "01", "01", "123", resp, out _));

            // Single holds across runs because TestDb recreates pos_test once per run.
            var row = TestDb.Select("SELECT * FROM POS_O2OPAY WHERE TRANSACTIONID = @id", new { id = "TX1" }).Rows.Cast<System.Data.DataRow>().Single();
            // Only the first nine characters of ORDERNO are fixed by the test.
            Assert.StartsWith("011230000", (string)row["ORDERNO"]);
            Assert.Equal(100, row["ACTTOTALFEE"]);
            Assert.Equal(5, row["COUPONFEE"]);
            Assert.Equal("WECHAT", row["BUYERCODE"]);
        }
    }
}
