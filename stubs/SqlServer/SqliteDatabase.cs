// Part of the SQL Server stand-in (see Program.cs): runs T-SQL batches on one in-memory SQLite
// database, rewriting the few T-SQL forms that SQLite lacks, and gives each column the SQL Server
// type that its declared type names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public enum ColumnKind { Int, SmallInt, TinyInt, BigInt, Float, Bit, DateTime, Binary, Text }

    public class ResultSet
    {
        public string[] Names;
        public ColumnKind[] Kinds;
        public List<object[]> Rows = new List<object[]>();
    }

    public class BatchResult
    {
        public List<ResultSet> Sets = new List<ResultSet>();
        public int RecordsAffected;
    }

    public class SqliteDatabase
    {
        private static readonly Regex m_TopRegex = new Regex(@"^\s*SELECT\s+TOP\s+(\d+)\s+([\s\S]*?)[\s;]*$", RegexOptions.IgnoreCase);
        private static readonly Regex m_IdentityRegex = new Regex(@"\bint(\s+NOT\s+NULL)?\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex m_GetDateRegex = new Regex(@"\bGetDate\s*\(\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex m_ScopeIdentityRegex = new Regex(@"\bSCOPE_IDENTITY\s*\(\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex m_XactAbortRegex = new Regex(@"\bSET\s+XACT_ABORT\s+ON\s*;", RegexOptions.IgnoreCase);
        private static readonly Regex m_DateTimeColumnRegex = new Regex(@"\b(?!AS\b)(\w+)\s+datetime\b", RegexOptions.IgnoreCase);
        private static readonly Regex m_UnknownOwnerRegex = new Regex(@"unknown database (\w+)");
        private static readonly Regex m_DateTimeText = new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d+)?$");
        public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fff";

        private readonly SqliteConnection m_Connection = new SqliteConnection("Data Source=:memory:");

        public SqliteDatabase()
        {
            m_Connection.Open();
        }

        /// <summary>
        /// Runs one batch with its named parameters; an owner prefix that is not attached yet is
        /// attached as a database of its own, and the batch runs again.
        /// </summary>
        public BatchResult Execute(string strSql, IDictionary<string, object> pParameters)
        {
            // One SQLite connection and one lock serve every client session, so batches run one at
            // a time and a transaction begun by one client is shared by all of them; in SQL Server
            // each connection has its own.
            lock (m_Connection)
            {
                string strSqliteSql = Rewrite(strSql);
                while (true)
                {
                    try
                    {
                        return Run(strSqliteSql, pParameters);
                    }
                    catch (SqliteException pError)
                    {
                        // As SQL Server does under XACT_ABORT ON, an error rolls back the batch's
                        // open transaction; with none open, SQLite refuses the ROLLBACK.
                        try
                        {
                            // This rollback follows any failed statement, whether or not the batch
                            // set XACT_ABORT ON; SQL Server without that setting keeps the
                            // transaction open after most errors.
                            using (SqliteCommand pRollback = new SqliteCommand("ROLLBACK", m_Connection))
                                pRollback.ExecuteNonQuery();
                        }
                        catch (SqliteException)
                        {
                        }
                        Match pOwner = m_UnknownOwnerRegex.Match(pError.Message);
                        if (!pOwner.Success)
                            throw;
                        // An unknown owner prefix becomes a new, empty database and the batch is
                        // retried, whereas SQL Server rejects a name in a schema that does not
                        // exist.
                        using (SqliteCommand pAttach = new SqliteCommand("ATTACH DATABASE ':memory:' AS " + pOwner.Groups[1].Value, m_Connection))
                            pAttach.ExecuteNonQuery();
                    }
                }
            }
        }

        private static string Rewrite(string strSql)
        {
            strSql = m_GetDateRegex.Replace(strSql, "strftime('%Y-%m-%d %H:%M:%f','now','localtime')");
            strSql = m_ScopeIdentityRegex.Replace(strSql, "last_insert_rowid()");
            strSql = m_XactAbortRegex.Replace(strSql, "");
            // SQL Server's datetime holds 1753-01-01 to 9999-12-31 23:59:59.997 and refuses an
            // INSERT or UPDATE that would put any other value into a datetime column.
            strSql = m_DateTimeColumnRegex.Replace(strSql, "$1 datetime CHECK ($1 IS NULL OR $1 BETWEEN '1753-01-01' AND '9999-12-31 23:59:59.997')");
            strSql = m_IdentityRegex.Replace(strSql, "INTEGER$1 PRIMARY KEY AUTOINCREMENT");
            // TOP is rewritten only when the batch begins with SELECT TOP n; elsewhere SQLite
            // receives TOP as written, while SQL Server accepts it in any SELECT.
            Match pTop = m_TopRegex.Match(strSql);
            if (pTop.Success)
                strSql = "SELECT " + pTop.Groups[2].Value + " LIMIT " + pTop.Groups[1].Value;
            return strSql;
        }

        private BatchResult Run(string strSql, IDictionary<string, object> pParameters)
        {
            BatchResult pResult = new BatchResult();
            using (SqliteCommand pCommand = new SqliteCommand(strSql, m_Connection))
            {
                if (pParameters != null)
                {
                    foreach (KeyValuePair<string, object> pParameter in pParameters)
                        pCommand.Parameters.Add(new SqliteParameter(pParameter.Key, pParameter.Value ?? DBNull.Value));
                }
                using (SqliteDataReader pReader = pCommand.ExecuteReader())
                {
                    do
                    {
                        if (pReader.FieldCount > 0)
                            pResult.Sets.Add(ReadSet(pReader));
                    } while (pReader.NextResult());
                    pResult.RecordsAffected = Math.Max(pReader.RecordsAffected, 0);
                }
            }
            return pResult;
        }

        private static ResultSet ReadSet(SqliteDataReader pReader)
        {
            ResultSet pSet = new ResultSet();
            int nCount = pReader.FieldCount;
            pSet.Names = new string[nCount];
            pSet.Kinds = new ColumnKind[nCount];
            string[] pDeclared = new string[nCount];
            for (int i = 0; i < nCount; i++)
            {
                pSet.Names[i] = pReader.GetName(i);
                pDeclared[i] = (pReader.GetDataTypeName(i) ?? "").ToLowerInvariant();
            }
            while (pReader.Read())
            {
                object[] pRow = new object[nCount];
                for (int i = 0; i < nCount; i++)
                    pRow[i] = pReader.IsDBNull(i) ? null : pReader.GetValue(i);
                pSet.Rows.Add(pRow);
            }
            for (int i = 0; i < nCount; i++)
            {
                pSet.Kinds[i] = pDeclared[i] != "" ? KindOfDeclared(pDeclared[i]) : KindOfValues(pSet.Rows, i);
                foreach (object[] pRow in pSet.Rows)
                    pRow[i] = ToKind(pRow[i], pSet.Kinds[i]);
            }
            return pSet;
        }

        /// <summary>
        /// The SQL Server type that a declared type name means.
        /// </summary>
        private static ColumnKind KindOfDeclared(string strType)
        {
            if (strType.StartsWith("smallint")) return ColumnKind.SmallInt;
            if (strType.StartsWith("tinyint")) return ColumnKind.TinyInt;
            if (strType.StartsWith("bigint")) return ColumnKind.BigInt;
            if (strType.StartsWith("int")) return ColumnKind.Int;
            if (strType.StartsWith("float") || strType.StartsWith("real") || strType.StartsWith("double")) return ColumnKind.Float;
            if (strType.StartsWith("bit")) return ColumnKind.Bit;
            if (strType.StartsWith("datetime") || strType == "date") return ColumnKind.DateTime;
            if (strType.StartsWith("image") || strType.Contains("binary") || strType == "blob") return ColumnKind.Binary;
            // Declared types such as decimal, numeric or money fall through to Text and reach the
            // client as strings, where SQL Server returns them as numbers.
            return ColumnKind.Text;
        }

        /// <summary>
        /// An expression has no declared type: its values tell it, and text written as a datetime is
        /// one, as an expression over a datetime column is in SQL Server.
        /// </summary>
        private static ColumnKind KindOfValues(List<object[]> pRows, int nColumn)
        {
            foreach (object[] pRow in pRows)
            {
                object pValue = pRow[nColumn];
                if (pValue == null) continue;
                if (pValue is long || pValue is int) return ColumnKind.Int;
                if (pValue is double) return ColumnKind.Float;
                if (pValue is byte[]) return ColumnKind.Binary;
                if (pValue is DateTime || m_DateTimeText.IsMatch(pValue.ToString())) return ColumnKind.DateTime;
                return ColumnKind.Text;
            }
            return ColumnKind.Text;
        }

        private static object ToKind(object pValue, ColumnKind pKind)
        {
            if (pValue == null) return null;
            CultureInfo pCulture = CultureInfo.InvariantCulture;
            switch (pKind)
            {
                case ColumnKind.Int: return Convert.ToInt32(pValue, pCulture);
                case ColumnKind.SmallInt: return Convert.ToInt16(pValue, pCulture);
                case ColumnKind.TinyInt: return Convert.ToByte(pValue, pCulture);
                case ColumnKind.BigInt: return Convert.ToInt64(pValue, pCulture);
                case ColumnKind.Float: return Convert.ToDouble(pValue, pCulture);
                case ColumnKind.Bit: return Convert.ToBoolean(Convert.ToInt64(pValue, pCulture));
                case ColumnKind.DateTime: return pValue is DateTime ? pValue : DateTime.Parse(pValue.ToString(), pCulture);
                case ColumnKind.Binary: return pValue as byte[] ?? System.Text.Encoding.UTF8.GetBytes(pValue.ToString());
                default: return pValue is DateTime ? ((DateTime)pValue).ToString(DateTimeFormat, pCulture) : Convert.ToString(pValue, pCulture);
            }
        }
    }
}
