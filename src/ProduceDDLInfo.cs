/*
 * Builds SQL Server DDL text for one table. Callers register fields with AddField; then
 * GetCreatDDL returns a CREATE TABLE statement and ProduceAddKeystring returns an ALTER TABLE that
 * adds a clustered primary key over the key fields. Column order follows the order of successful
 * AddField calls, kept in an ArrayList, while type, length and nullability are looked up by name
 * in three Hashtables. GetCreatDDL returns an empty string when a SELECT on the table succeeds.
 * Both statements qualify the table with MSRPKJAConnInfo.DBOwner.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Windows.Forms;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.KJACommon
{
    public class ProduceDDLInfo
    {
        private string m_strTableShortName;
        private ArrayList m_FieldNameCol = new ArrayList(0);
        private Hashtable m_FieldTypeTable = new Hashtable();
        private Hashtable m_FieldLengthTable = new Hashtable();
        private Hashtable m_TableNullInfo = new Hashtable();

        /// <summary>
        /// Only one identity field is kept; a later AddField with IsID true replaces the earlier
        /// name.
        /// </summary>
        private string m_IDFieldName = "";
        private ArrayList m_KeyFieldNameCol = new ArrayList(0);

        public ProduceDDLInfo(string TabShortName)
        {
            m_strTableShortName = TabShortName;
        }

        /// <summary>
        /// A duplicate field name makes the Hashtable Add throw before the name is listed, so the
        /// call returns false and the field stays listed once.
        /// </summary>
        public bool AddField(string strFieldName, string strFieldType, int FieldLenth, bool IsKey, bool IsNull, bool IsID)
        {
            try
            {
                m_FieldTypeTable.Add(strFieldName, strFieldType);
                m_FieldLengthTable.Add(strFieldName, FieldLenth);
                m_TableNullInfo.Add(strFieldName, IsNull);
                m_FieldNameCol.Add(strFieldName);

                // Key fields keep the order in which they were added, which becomes the order of
                // the primary key columns.
                if (IsKey)
                {
                    m_KeyFieldNameCol.Add(strFieldName);
                }
                if (IsID)
                {
                    m_IDFieldName = strFieldName;
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
        public string GetCreatDDL()
        {
            int i;
            string strFieldName, strFieldType;
            int nFieldLen;
            string strTotTable = "";

            for (i = 0; i < m_FieldNameCol.Count; i++)
            {

                strFieldName = m_FieldNameCol[i].ToString();
                strFieldType = m_FieldTypeTable[strFieldName].ToString();
                nFieldLen = (int)m_FieldLengthTable[strFieldName];

                string strTemp;

                //weather  this Field Is Null or NOT NULL
                string strIsNull = (((bool)m_TableNullInfo[strFieldName]) ? "NULL" : "NOT NULL");

                //this feild Name And Type
                strTemp = strFieldName + " " + strFieldType;

                // A length of -1 means no length clause: an int field gives "Amount int", while
                // varchar with length 50 gives "Name varchar(50)".
                if (nFieldLen != -1)
                {
                    strTemp = strTemp + "(" + nFieldLen.ToString() + ")";
                }

                //Whether Null or not null
                strTemp = strTemp + " " + strIsNull;

                // IDENTITY is added only when the identity field's type is int, compared
                // case-insensitively, for example "ID int NOT NULL IDENTITY (1, 1)"; an identity
                // field of any other type gets no clause.
                if (strFieldName == m_IDFieldName && strFieldType.ToLower() == "int")
                {
                    strTemp = strTemp + " IDENTITY (1, 1)";
                }

                // Column definitions are joined with commas and no spaces; with no fields at all
                // the result is "CREATE TABLE owner.name ()".
                if (strTotTable == "")
                {
                    strTotTable = strTemp;
                }
                else
                {
                    strTotTable = strTotTable + "," + strTemp;
                }
            }

            strTotTable = "CREATE TABLE " + MSRPKJAConnInfo.DBOwner + "." + m_strTableShortName + " (" + strTotTable + ")";

            // The existence test runs after the text is built; any failure of the test counts as
            // "does not exist", so the statement is then returned.
            if (this.IsTableExist(m_strTableShortName))
            {
                strTotTable = "";
            }

            return strTotTable;
        }


        public string ProduceAddKeystring()
        {
            string strCol = "";
            string strKeyString = "";
            string strAddKeyString = "";

            // With no key fields the loop leaves an empty string, and no ALTER statement is
            // produced.
            for (int i = 0; i < m_KeyFieldNameCol.Count; i++)
            {
                strCol = m_KeyFieldNameCol[i].ToString();
                if (strKeyString == "")
                {
                    strKeyString = strCol;
                }
                else
                {
                    strKeyString = strKeyString + "," + strCol;
                }
            }

            if (strKeyString != "")
            {
                // Key fields A and B on table T give "ALTER TABLE owner.T ADD CONSTRAINT PK_T
                // PRIMARY KEY CLUSTERED (A,B)".
                strAddKeyString = "ALTER TABLE " + MSRPKJAConnInfo.DBOwner + "." + m_strTableShortName
                    + " ADD CONSTRAINT PK_" + m_strTableShortName + " PRIMARY KEY CLUSTERED " + "(" + strKeyString + ")";
            }

            return strAddKeyString;
        }

        private bool IsTableExist(string strTableName)
        {
            try
            {
                SqlConnection pTableConnect = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand pCommand = pTableConnect.CreateCommand();
                // A successful SELECT is the existence test; any exception, whether a missing
                // table, missing permission or no connection, returns false.
                string strSql = @"SELECT * FROM " + MSRPKJAConnInfo.DBOwner + "." + strTableName;
                using (pTableConnect)
                {
                    pCommand.CommandText = strSql;
                    pTableConnect.Open();
                    // The reader is only opened to prove the query runs; no rows are read.
                    SqlDataReader pTableReader = pCommand.ExecuteReader();
                    pTableConnect.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
