// Stand-in for the maker's shared library CommonService: database access on Dapper and
// MySqlConnector against MariaDB.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Dapper;
using MySqlConnector;

namespace CommonService.Utils.Db
{
    public class DbHelper
    {
        private static string ConnectionString =>
            Environment.GetEnvironmentVariable("COMMONSERVICE_DB") ?? "Server=localhost;Database=gardelor;User ID=pos;Password=pos";

        /// <summary>
        /// The callers write Oracle-style :NAME parameters; MySqlConnector binds @NAME.
        /// </summary>
        private static string Bind(string sql)
        {
            return Regex.Replace(sql, @":(\w+)", "@$1");
        }

        public static DataTable SelectAll(string sql, object param)
        {
            using MySqlConnection conn = new MySqlConnection(ConnectionString);
            DataTable dt = new DataTable();
            dt.Load(conn.ExecuteReader(Bind(sql), param));
            return dt;
        }

        /// <summary>
        /// Runs the statement in one transaction and returns the rows affected.
        /// </summary>
        public static int InsertOrUpdateSqlWithTran(string sql, object param)
        {
            using MySqlConnection conn = new MySqlConnection(ConnectionString);
            conn.Open();
            using MySqlTransaction tran = conn.BeginTransaction();
            int rows = conn.Execute(Bind(sql), param, tran);
            tran.Commit();
            return rows;
        }
    }

    public class DbUtils
    {
        public static string GetString(object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }

        public static int GetInt(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        /// <summary>
        /// The column holds yuan with two decimals; this gives whole fen (12.50 gives 1250).
        /// </summary>
        public static int GetMoney(object value)
        {
            return value == null || value == DBNull.Value ? 0 : (int)Math.Round(Convert.ToDecimal(value) * 100);
        }
    }
}
