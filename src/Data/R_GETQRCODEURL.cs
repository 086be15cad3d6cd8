/*
 * Result of the invoice operations. GETQRCODEURL fills trade numbers, QR code URL and expiry,
 * QUERYINVOICE adds InvoiceStatus, and ISSUE keeps the raw query JSON in invoiceList for
 * reparsing.
 */
namespace CYInterface_DZFP_LANVOVIO.Data
{
    public class R_GETQRCODEURL : BaseResponse
    {
        private string out_trade_no;
        private string trade_no;
        private string qrCodeUrl;
        private string expirationDate;
        private string invoiceStatus;//发票状态
        public string Out_trade_no { get => out_trade_no; set => out_trade_no = value; }
        public string Trade_no { get => trade_no; set => trade_no = value; }
        public string QrCodeUrl { get => qrCodeUrl; set => qrCodeUrl = value; }
        public string ExpirationDate { get => expirationDate; set => expirationDate = value; }
        public string InvoiceStatus { get => invoiceStatus; set => invoiceStatus = value; }

        public string invoiceList;
    }
}
