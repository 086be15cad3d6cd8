using System.Collections.Generic;

namespace CYInterface_DZFP_LANVOVIO.Data
{
    /// <summary>
    /// 开票请求
    /// </summary>
    public class P_CreateInvoice
    {
        /// <summary>
        /// 业务系统
        /// </summary>
        public string businessSystem;
        /// <summary>
        /// 订单号
        /// </summary>
        public string outTraceNo;
        /// <summary>
        /// 终端号
        /// </summary>
        public string terminalId;
        /// <summary>
        /// 税务登记号
        /// </summary>
        public string vendorNo;
        /// <summary>
        /// 商家名称
        /// </summary>
        public string vendor;
        /// <summary>
        /// 商家地址
        /// </summary>
        public string venAddrTel;
        /// <summary>
        /// 商家账号
        /// </summary>
        public string venBnkNo;
        /// <summary>
        /// 商品列表
        /// </summary>
        public List<GoodsItems> goodsItems;
        /// <summary>
        /// Created empty by the constructor. Deserialization can still replace it with null if the
        /// JSON holds null.
        /// </summary>
        public List<ExternalReference> externalReferenceList;

        /// <summary>
        /// 合计含税金额(税价合计)
        /// </summary>
        public string totalAmount;
        /// <summary>
        /// 合计税额
        /// </summary>
        public string totalTaxAmount;
        /// <summary>
        /// 合计不含税金额(不含税价合计)
        /// </summary>
        public string totalAmountWithTax;
        /// <summary>
        /// 收款人
        /// </summary>
        public string payee;
        /// <summary>
        /// 复核人
        /// </summary>
        public string checker;
        /// <summary>
        /// 开票人
        /// </summary>
        public string issuer;
        /// <summary>
        /// 备注
        /// </summary>
        public string remark;
        /// <summary>
        /// 重复过滤开关
        /// </summary>
        public bool skipRepeatFilter;
        /// <summary>
        /// 开票类型
        /// </summary>
        public string issueType;
        /// <summary>
        /// 购方识别号
        /// </summary>
        public string purchaserNo;
        /// <summary> 
        ///  购方名称
        /// </summary>
        public string purchaser;
        /// <summary>
        /// 客户手机号
        /// </summary>
        public string guestMobile;
        /// <summary>
        /// 客户邮箱
        /// </summary>
        public string guestEmail;

        /// <summary>
        /// For a reversal this is copied from the queried invoice.
        /// </summary>
        public string invoiceType;

        /// <summary>
        /// Set only when building a reversing invoice, where issueType is "1". It stays null
        /// otherwise.
        /// </summary>
        public ReadInvoice readInvoice;

        /// <summary>
        /// Both lists start empty so that callers can add items without a null check.
        /// </summary>
        public P_CreateInvoice()
        {
            goodsItems = new List<GoodsItems>();
            externalReferenceList = new List<ExternalReference>();
        }

    }
    /// <summary>
    /// 明细
    /// </summary>
    public class GoodsItems
    {
        /// <summary>
        /// 商品名称
        /// </summary>
        public string name;
        /// <summary>
        /// 规格型号
        /// </summary>
        public string quantity;
        /// <summary>
        /// 数量
        /// </summary>
        public double count;
        /// <summary>
        /// 含税单价
        /// </summary>
        public string unitPrice;
        /// <summary>
        /// 含税金额
        /// </summary>
        public string amount;
        /// <summary>
        /// This is an int, unlike the string amounts around it, so fractional values cannot be
        /// held.
        /// </summary>
        public int saleMoney;
        /// <summary>
        /// 税率
        /// </summary>
        public string taxRate;
        /// <summary>
        /// 税额
        /// </summary>
        public string taxAmount;
        /// <summary>
        /// 商品统一编号
        /// </summary>
        public string goodsCode;
        /// <summary>
        /// 是否使用优惠政策标志
        /// </summary>
        public string preferentialPoliciesFlag;
        /// <summary>
        /// 零税率标志
        /// </summary>
        public string zeroTaxFlag;

    }
    /// <summary>
    /// 获取数据
    /// </summary>
    public class ExternalReference
    {
        /// <summary>
        /// 获取位置(主列表添加-reference，明显提取-ocr，文档提取-abstract)
        /// </summary>
        public string location;
        /// <summary>
        /// 数值
        /// </summary>
        public string reference;

    }
    /// <summary>
    /// 红票信息
    /// </summary>
    public class ReadInvoice
    {
        /// <summary>
        /// 原发票代码
        /// </summary>
        public string originalInvoiceCode;
        /// <summary>
        /// 原发票号码
        /// </summary>
        public string originalInvoiceNo;
        /// <summary>
        /// 备注
        /// </summary>
        public string remark;
        /// <summary>
        /// 冲红标志
        /// </summary>
        public string specialRedInvoiceFlag;

    }
    /// <summary>
    /// 获取发票返回值
    /// </summary>
    public class R_Invoice
    {
        /// <summary>
        /// 交易ID
        /// </summary>
        public string transactionId;
        /// <summary>
        /// 过期时间
        /// </summary>
        public string expirationDate;
        /// <summary>
        /// 二维码url
        /// </summary>
        public string qrCodeUrl;
        /// <summary>
        /// 订单号
        /// </summary>
        public string outTraceNo;

    }

    /// <summary>
    /// 查询发票请求
    /// </summary>
    public class P_QueryInvoice
    {
        /// <summary>
        /// 税务登记号
        /// </summary>
        public string vendorNo;

        /// <summary>
        /// 订单号
        /// </summary>
        public string outTraceNo;


    }
    /// <summary>
    /// 查询发票返回值
    /// </summary>
    public class R_QueryInvoice
    {
        /// <summary>
        /// The constructor gives an empty list. If the response omits invoiceList, the list stays
        /// empty and Count is 0. An explicit null makes Count throw instead.
        /// </summary>
        public List<InvoiceInfo> invoiceList;
        public R_QueryInvoice()
        {
            invoiceList = new List<InvoiceInfo>();
        }
    }
    /// <summary>
    /// 发票作废
    /// </summary>
    public class R_VOIDWAIT
    {
        public string returnMsg;

    }

    /// <summary>
    /// 发票信息
    /// </summary>
    public class InvoiceInfo : R_Invoice
    {

        /// <summary>
        /// ISSUE compares this with the exact strings "已开具" and "待开未过期". Any other value counts as
        /// nothing to reverse.
        /// </summary>
        public string invoiceStatus;
        /// <summary>
        /// 商品列表
        /// </summary>
        public List<GoodsItems> goodsItems;
        /// <summary>
        /// 外部参考列表
        /// </summary>
        public List<ExternalReference> externalReferenceList;
        /// <summary>
        /// 发票代码
        /// </summary>
        public string invoiceCode;
        /// <summary>
        /// 发票号
        /// </summary>
        public string invoiceNo;
        /// <summary>
        /// 纳税人识别号
        /// </summary>
        public string purchaserTaxpayerRegistrationNo;
        /// <summary>
        /// 购买方名称
        /// </summary>
        public string purchaserName;
        /// <summary>
        /// 购买方地址和电话
        /// </summary>
        public string purchaserAddrAndTel;
        /// <summary>
        /// 购买方开户银行和账号
        /// </summary>
        public string purchaserBankNo;
        /// <summary>
        /// 合计含税金额(税价合计)
        /// </summary>
        public string totalAmount;
        /// <summary>
        /// 合计不含税金额(不含税价合计)
        /// </summary>
        public string totalAmountWithTax;
        /// <summary>
        /// 合计税额
        /// </summary>
        public string totalTaxAmount;
        /// <summary>
        /// 客户手机号
        /// </summary>
        public string guestMobile;
        /// <summary>
        /// 客户邮箱
        /// </summary>
        public string guestEmail;

        public string invoiceType;

    }
    /// <summary>
    /// 接口配置
    /// </summary>
    public class InterfaceParam
    {
        /// <summary>
        /// The Val fields carry invoice settings. Val1 is the tax registration number, Val2 the
        /// vendor name, Val3 the address, Val4 the bank account, Val5 the payee, Val6 the checker,
        /// Val7 the issuer and Val8 the token client secret. Appkey is the terminal id. Url is the
        /// base address, and endpoint paths are appended to it directly.
        /// </summary>
        private int id;

        public int Id { get { return id; } set { id = value; } }
        private string name;

        public string Name { get { return name; } set { name = value; } }
        private string url;

        public string Url { get { return url; } set { url = value; } }
        private string appkey;

        public string Appkey { get { return appkey; } set { appkey = value; } }
        private string appsecret;

        public string Appsecret { get { return appsecret; } set { appsecret = value; } }
        private string val1;

        public string Val1 { get { return val1; } set { val1 = value; } }

        private string val2;

        public string Val2 { get { return val2; } set { val2 = value; } }
        private string val3;

        public string Val3 { get { return val3; } set { val3 = value; } }
        private string val4;

        public string Val4 { get { return val4; } set { val4 = value; } }
        private string val5;

        public string Val5 { get { return val5; } set { val5 = value; } }
        private string val6;

        public string Val6 { get { return val6; } set { val6 = value; } }
        private string val7;

        public string Val7 { get { return val7; } set { val7 = value; } }

        private string val8;

        public string Val8 { get { return val8; } set { val8 = value; } }
    }
}
