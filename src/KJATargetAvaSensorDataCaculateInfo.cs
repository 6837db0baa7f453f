/*
 * Averages the sensor readings in each fixed-time window collected by its base class, and keeps
 * the latest mean with a minute-aligned time. The base FunAddData fills the window and, when the
 * window closes, raises an event that reaches FunTargetCaculate here. A static helper reads the
 * AvSampleInterv setting for a mine and group from the database and returns 0 on any failure. An
 * interval of 0 or less passed to the constructor makes the base class drop every reading.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Lifetime;
using System.Data.SqlClient;
using System.Windows.Forms;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.KJACommon
{
    [Serializable]
    public class KJATargetAvaSensorDataCaculateInfo : KJATargetInFixTimeBaseInfo
    {
        public Double ProAvgValue
        {
            get
            {
                return m_AvgValue;
            }
        }
        public DateTime ProRecTime
        {
            get
            {
                return m_AvgRecTime;
            }
        }

        private Double m_AvgValue = 0.0;
        /// <summary>
        /// Placeholder time that is kept until the first window is averaged.
        /// </summary>
        private DateTime m_AvgRecTime = System.Convert.ToDateTime("1999-1-1 11:11:11");

        public KJATargetAvaSensorDataCaculateInfo(int StoreTimeInterv, int ReNewTimeInter)
            : base(StoreTimeInterv, ReNewTimeInter)
        {
        }

        /// <summary>
        /// Runs for every window this instance flushes, through its own event.
        /// </summary>
        public override void FunTargetCaculate(SortedList DataCol)
        {
            try
            {
                IKJAPoint pPointInfo;
                Double pSumValue = 0.0;
                // The base class flushes only from a window of two or more points, so there Count
                // is at least 2. Called directly with an empty list, 0.0 / 0 gives NaN, then
                // GetByIndex(0) throws and the catch resets the average.
                for (int i = 0; i < DataCol.Count; i++)
                {
                    pPointInfo = (IKJAPoint)DataCol.GetByIndex(i);
                    pSumValue = pPointInfo.ProSensorValue + pSumValue;
                }
                // Plain mean of the stored values; for example, readings 2, 3 and 7 give 12 / 3 =
                // 4.0.
                m_AvgValue = pSumValue / DataCol.Count;
                m_AvgRecTime = ((IKJAPoint)DataCol.GetByIndex(0)).ProDataTimeValue;
                // Removes the seconds of the window's first time but keeps its milliseconds, so
                // 10:23:47 becomes 10:23:00.
                m_AvgRecTime = m_AvgRecTime.AddSeconds(-1 * m_AvgRecTime.Second);

                FunSaveTargetToDB();
            }
            catch
            {
                // Only the average is reset; the time keeps whichever value was last assigned
                // before the error.
                m_AvgValue = 0.0;
            }
        }

        private bool FunSaveTargetToDB()
        {
            return false;
        }

        public static int FunGetStoreTimeInterv(string strMineCode, string strGroupCode)
        {
            try
            {
                SqlConnection pDBConnect = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand pDBCmd = pDBConnect.CreateCommand();

                string strSql = "SELECT AvSampleInterv FROM "
                    + KJAZipClassName.GetFullTableName(EnumTableName.Enum_KJAMineGroup_ManageCfg_Property)
                    + " WHERE MineCode=@MineCode "
                    + "AND GroupCode=@GroupCode";

                int nResult = 0;

                using (pDBConnect)
                {
                    pDBCmd.CommandText = strSql;
                    pDBCmd.Parameters.AddWithValue("@MineCode", strMineCode ?? "");
                    pDBCmd.Parameters.AddWithValue("@GroupCode", strGroupCode ?? "");
                    pDBConnect.Open();

                    // ExecuteScalar returns null when no row matches, so ToString throws and 0 is
                    // returned. A NULL column gives an empty string, which also fails to convert.
                    nResult = System.Convert.ToInt32(pDBCmd.ExecuteScalar().ToString());
                    pDBConnect.Close();
                }

                return nResult;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
