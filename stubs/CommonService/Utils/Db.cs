// 替身（stand-in）：代替宿主程序的公共库 CommonService，只含本插件调用的成员。
// 数据库为 MariaDB，连接串取环境变量 POS_DB。
using MySqlConnector;
using System;
using System.Data;
using System.Globalization;

namespace CommonService.Utils.Db
{
    public class DbHelper
    {
        public const string ParamPrefix = "@";

        internal static string ConnectionString
        {
            get { return Environment.GetEnvironmentVariable("POS_DB") ?? "Server=127.0.0.1;Database=pos;User ID=pos;Password=pos"; }
        }

        /// <summary>
        /// 执行查询；param 的每个属性按 @属性名 绑定为参数。
        /// </summary>
        public static DataTable SelectAll(string sql, object param)
        {
            using (MySqlConnection conn = Open())
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(Command(conn, sql, param)))
            {
                DataTable dt = new DataTable();
                adapter.Fill(dt);
                return dt;
            }
        }

        internal static int Execute(string sql, object param)
        {
            using (MySqlConnection conn = Open())
            {
                return Command(conn, sql, param).ExecuteNonQuery();
            }
        }

        private static MySqlConnection Open()
        {
            MySqlConnection conn = new MySqlConnection(ConnectionString);
            conn.Open();
            return conn;
        }

        private static MySqlCommand Command(MySqlConnection conn, string sql, object param)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            if (param != null)
            {
                foreach (var p in param.GetType().GetProperties())
                {
                    cmd.Parameters.AddWithValue(ParamPrefix + p.Name, p.GetValue(param) ?? DBNull.Value);
                }
            }
            return cmd;
        }
    }

    public class DbUtils
    {
        public static string GetString(object value)
        {
            return IsNull(value) ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static int GetInt(object value)
        {
            return IsNull(value) ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public static double GetDouble(object value)
        {
            return IsNull(value) ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 金额列（元）转为整数分
        /// </summary>
        public static int GetMoney(object value)
        {
            return IsNull(value) ? 0 : (int)Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture) * 100, MidpointRounding.AwayFromZero);
        }

        private static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }
    }
}
