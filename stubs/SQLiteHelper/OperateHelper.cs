// Stands in for the SQLiteHelper library. Does the real work: runs SQL on a SQLite database file through
// System.Data.SQLite (one open connection per helper; parameters are named @name).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace SQLiteHelper
{
    /// <summary>
    /// SQLite 数据库操作
    /// </summary>
    public class OperateHelper : IDisposable
    {
        private readonly SQLiteConnection _connection;

        /// <summary>
        /// 打开（不存在时创建）数据库文件
        /// </summary>
        public OperateHelper(string dbFile)
        {
            _connection = new SQLiteConnection("Data Source=" + dbFile + ";Version=3;");
            _connection.Open();
        }

        public int ExecuteNonQuery(string sql, Dictionary<string, object> parameters = null)
        {
            using (SQLiteCommand cmd = CreateCommand(sql, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(string sql, Dictionary<string, object> parameters = null)
        {
            using (SQLiteCommand cmd = CreateCommand(sql, parameters))
            {
                return cmd.ExecuteScalar();
            }
        }

        public DataTable ExecuteDataTable(string sql, Dictionary<string, object> parameters = null)
        {
            using (SQLiteCommand cmd = CreateCommand(sql, parameters))
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(cmd))
            {
                DataTable table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }

        /// <summary>
        /// 在一个事务中执行
        /// </summary>
        public void RunInTransaction(Action<OperateHelper> action)
        {
            using (SQLiteTransaction tran = _connection.BeginTransaction())
            {
                action(this);
                tran.Commit();
            }
        }

        private SQLiteCommand CreateCommand(string sql, Dictionary<string, object> parameters)
        {
            SQLiteCommand cmd = _connection.CreateCommand();
            cmd.CommandText = sql;
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> p in parameters)
                {
                    cmd.Parameters.AddWithValue("@" + p.Key, p.Value ?? DBNull.Value);
                }
            }
            return cmd;
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }
}
