/*
 * Prepares pos_test once per test run, because the static constructor runs on the first use of
 * TestDb, and then serves every test through DbHelper. After the constructor sets POS_DB, each
 * later DbHelper call reads it again and connects to pos_test. The assembly attribute turns off
 * parallel tests, since all of them share these rows and one test changes row 809 of POS_INTERFACE
 * for a while.
 */
using CommonService.Utils.Db;
using MySqlConnector;
using System.Data;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CYInterface_DZFP_LANVOVIO.Tests
{
    /// <summary>
    /// 测试自己的库 pos_test：按 db/schema.sql 新建，POS_DB 随之指向它。
    /// 收款方式 01 计入开票（KPBJ 1），05 不计入；商品 1 税率 0.13，商品 2 税率 0.06 且无税收分类。
    /// </summary>
    static class TestDb
    {
        static TestDb()
        {
            // Walks up from the build output folder to the first folder holding db/schema.sql; at
            // the root GetDirectoryName returns null and Path.Combine throws, failing TestDb's
            // initialization.
            string dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "db", "schema.sql")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            // Built from the connection string before POS_DB changes, so only the database name
            // differs.
            MySqlConnectionStringBuilder conn = new MySqlConnectionStringBuilder(DbHelper.ConnectionString);
            conn.Database = "pos_test";
            // Runs on the original database; USE pos_test inside the same command makes the schema
            // statements create their tables in the new database, and a null param binds no
            // parameters.
            DbHelper.Execute("DROP DATABASE IF EXISTS pos_test; CREATE DATABASE pos_test CHARACTER SET utf8mb4; USE pos_test;"
                + File.ReadAllText(Path.Combine(dir, "db", "schema.sql")), null);
            // From here on DbHelper.ConnectionString, which is read on every call, gives pos_test.
            Environment.SetEnvironmentVariable("POS_DB", conn.ConnectionString);
            Exec("INSERT INTO SKFS (CODE,NAME,KPBJ) VALUES (@a,@an,@ak),(@b,@bn,@bk)", new { a = "01", an = "现金", ak = 1, b = "05", bn = "购物券", bk = 0 });
            // Both products belong to branch 1 and use their SP_ID as SPCODE.
            Exec("INSERT INTO SPXX (SP_ID,FDBH,SPCODE,NAME,TAXRATE,TAXTEXT) VALUES (@a,@f,@a,@an,@ar,@at),(@b,@f,@b,@bn,@br,NULL)",
                new { f = 1, a = 1, an = "牙膏", ar = 0.13, at = "日用品", b = 2, bn = "毛巾", br = 0.06 });
        }

        public static void Exec(string sql, object param)
        {
            DbHelper.Execute(sql, param);
        }

        public static DataTable Select(string sql, object param)
        {
            return DbHelper.SelectAll(sql, param);
        }

        /// <summary>
        /// 一张已付款订单（分店 1）；history 时写入 SKT 历史表。pays 为（收款方式，元），items 为（商品，销售金额，优惠金额）。
        /// </summary>
        public static void AddOrder(string orderNo, bool history, decimal xsje, (string skfs, decimal skje)[] pays, (int spId, decimal xsje, decimal yhje)[] items)
        {
            // The prefix picks the history tables SKTPOS_ORDER, SKTORDER_PAY and SKTORDER_ITEM, or
            // the current tables when empty.
            string skt = history ? "SKT" : "";
            // XSJE is not checked against items or payments; T1 stores 100 while its items sell
            // for 12.05 + 89.95 = 102 before the 2 discount.
            Exec("INSERT INTO " + skt + "POS_ORDER (ORDERNO,XSJE,JSSJ,FDBH,STATUS) VALUES (@orderNo,@xsje,NOW(),@fdbh,@status)", new { orderNo, xsje, fdbh = 1, status = 1 });
            foreach (var pay in pays)
            {
                Exec("INSERT INTO " + skt + "ORDER_PAY (ORDERNO,SKFS,SKJE) VALUES (@orderNo,@skfs,@skje)", new { orderNo, pay.skfs, pay.skje });
            }
            // INX numbers items from 0 in array order, each with quantity 1.
            for (int i = 0; i < items.Length; i++)
            {
                Exec("INSERT INTO " + skt + "ORDER_ITEM (ORDERNO,INX,SP_ID,XSSL,XSJE,YHJE) VALUES (@orderNo,@inx,@spId,@xssl,@xsje,@yhje)",
                    new { orderNo, inx = i, items[i].spId, xssl = 1, items[i].xsje, items[i].yhje });
            }
        }
    }
}
