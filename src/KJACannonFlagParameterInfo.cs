/*
 * Loads the cannon start and end flag settings for one mine code and group code from a
 * configuration table and exposes them as read-only properties. The constructor stores the two
 * codes and queries at once, so the values are ready as soon as the object exists. The field
 * initializers are the defaults, and they stay whenever no row matches or the load throws. If
 * several rows match, each row overwrites all five fields, so the last row read wins.
 */
using System.Runtime.Remoting.Lifetime;
using System.Data.SqlClient;
using System.Windows.Forms;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.KJACommon
{
    public class KJACannonFlagParameterInfo
    {
        public int ProGetCannonStartFlagTimeInterv
        {
            get { return m_CannonStartFlagTimeInterv; }
        }
        public int ProGetCannonEndFlagTimeInterv
        {
            get { return m_CannonEndFlagTimeInterv; }
        }
        public double ProCannonStartFlagStrength
        {
            get { return m_CannonStartFlagStrength; }
        }
        public double ProCannonEndFlagStrength
        {
            get { return m_CannonEndFlagStrength; }
        }

        public double ProTopPntFlag
        {
            get { return m_TopPntFlag; }
        }

        /// <summary>
        /// Defaults kept when no row matches or the load fails: intervals of 300, start strength
        /// 1.40, end strength 1.20, top flag 0.60.
        /// </summary>
        private int m_CannonStartFlagTimeInterv = 300;
        private int m_CannonEndFlagTimeInterv = 300;
        private double m_CannonStartFlagStrength = 1.40;
        private double m_CannonEndFlagStrength = 1.20;
        protected double m_TopPntFlag = 0.60;

        private string m_strMineCode = "";
        private string m_strGroupCode = "";

        public KJACannonFlagParameterInfo(string strMineCode, string strGroupCode)
        {
            m_strMineCode = strMineCode;
            m_strGroupCode = strGroupCode;

            // The bool result is not checked, so a failed load shows up only as the default values
            // remaining.
            FunGetCannonPara(strMineCode, strGroupCode);
        }
        static KJACannonFlagParameterInfo()
        {
        }
        private bool FunGetCannonPara(string strMineCode, string strGroupCode)
        {
            try
            {
                SqlConnection pDBConnection = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand pDBCmd = pDBConnection.CreateCommand();
                SqlDataReader pDBReader;

                // Only the table name is concatenated, from the enum; both codes go in as
                // parameters, and a null code is sent as an empty string.
                string strSql = "SELECT * FROM " + KJAZipClassName.GetFullTableName(EnumTableName.Enum_KJAMineGroup_CannonFlagParameterManageCfg)
                    + " WHERE MineCode=@MineCode AND GroupCode=@GroupCode";

                using (pDBConnection)
                {
                    pDBCmd.CommandText = strSql;
                    pDBCmd.Parameters.AddWithValue("@MineCode", m_strMineCode ?? "");
                    pDBCmd.Parameters.AddWithValue("@GroupCode", strGroupCode ?? "");
                    pDBConnection.Open();
                    pDBReader = pDBCmd.ExecuteReader();

                    while (pDBReader.Read())
                    {
                        // Each unboxing cast needs the column's stored type to match exactly, and
                        // a database NULL also makes it throw; fields assigned earlier in the same
                        // row keep their new values.
                        m_CannonEndFlagStrength = (double)pDBReader["CannonEndFlagStrength"];
                        m_CannonStartFlagStrength = (double)pDBReader["CannonStartFlagStrength"];

                        m_CannonStartFlagTimeInterv = (int)pDBReader["CannonStartFlagTimeInterv"];
                        m_CannonEndFlagTimeInterv = (int)pDBReader["CannonEndFlagTimeInterv"];

                        m_TopPntFlag = (double)pDBReader["TopFlag"];

                    }
                    pDBConnection.Close();
                }

                return true;
            }
            catch
            {
                // Any error, including a connection failure, a missing table or a bad cast, ends
                // here with false.
                return false;
            }

        }
    }
}
