/*
 * Keeps a running average for one sensor and stores it in the sensor average-value table.
 * FunAddData passes each reading to a KJATargetAvaSensorDataCaculateInfo built from the save and
 * renew intervals of the system parameters. When that object reports a save is due, the average
 * and its time are inserted. Rows older than the renew interval are deleted as reading times
 * advance. m_SensorTargetMinTime, read from the table at construction, tracks the oldest time
 * kept.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.KJACommon
{
    [Serializable]
    public class KJASensorTargetCaculateInfo : IKJASensorTargetCaculateInfo
    {
        private string m_Key = "";
        private string m_SensorCode = "";
        private string m_strMineCode = "";
        private string m_strGroupCode = "";
        private System.Collections.SortedList m_DataCol = new System.Collections.SortedList(0);
        private KJATargetAvaSensorDataCaculateInfo m_AVGInfo;
        private KJASystemParameterSetting m_ParaInfo;
        private DateTime m_SensorTargetMinTime;

        /// <summary>
        /// The setters of these key and code properties are empty, so assignments are ignored and
        /// the values come only from the constructor.
        /// </summary>
        public string ProKey
        {
            get { return m_Key; }
            set { }
        }
        public string ProSensorCode
        {
            get { return m_SensorCode; }
            set { }
        }
        public string ProMineCode
        {
            get { return m_strMineCode; }
            set { }
        }

        public string ProGroupCode
        {
            get { return m_strGroupCode; }
            set { }
        }
        public double ProAVAValue
        {
            get { return m_AVGInfo.ProAvgValue; }
        }

        /// <summary>
        /// Construction runs one database query for the oldest stored average and reads both
        /// intervals from pSysParInfo, so that argument must be non-null.
        /// </summary>
        public KJASensorTargetCaculateInfo(string strSensorCode, string strMineCode, string strGroupCode, KJASystemParameterSetting pSysParInfo)
        {
            m_SensorCode = strSensorCode;
            m_strMineCode = strMineCode;
            m_strGroupCode = strGroupCode;
            m_Key = strSensorCode;
            m_DataCol.Clear();
            m_ParaInfo = pSysParInfo;
            this.m_SensorTargetMinTime = FunGetSensorTargetMinTime(strSensorCode, strMineCode, strGroupCode);
            m_AVGInfo = new KJATargetAvaSensorDataCaculateInfo(pSysParInfo.ProTargetSaveInterv, pSysParInfo.ProTargetReNewInterv);
        }

        /// <summary>
        /// The reading reaches the averager first, then old rows are pruned, then a save is made if
        /// due. Example with a renew interval of 3600 s: a min time of 08:00 and a reading at 09:30
        /// passes 09:00, so the min time becomes 08:30 and rows before 08:30 are deleted; a
        /// following reading at 08:45 changes nothing.
        /// </summary>
        public void FunAddData(double DataValue, DateTime RecTime)
        {
            m_AVGInfo.FunAddData(DataValue, RecTime);
            DateTime tempTime = m_SensorTargetMinTime.AddSeconds(m_ParaInfo.ProTargetReNewInterv);
            if (tempTime < RecTime)
            {
                m_SensorTargetMinTime = RecTime.AddSeconds(-1 * m_ParaInfo.ProTargetReNewInterv);
                FunReNewDate(m_SensorTargetMinTime);
            }
            if (m_AVGInfo.ProIsNeedSave)
            {
                FunSaveData();
            }
        }

        /// <summary>
        /// Reads the earliest AVaRecTime stored for this sensor, mine and group. With no rows MIN
        /// yields DBNull, the cast throws, and the fixed fallback time is returned, which lies
        /// before any current reading so the first reading triggers a prune.
        /// </summary>
        private DateTime FunGetSensorTargetMinTime(string strSensorCode, string strMineCode, string strGroupCode)
        {
            try
            {
                SqlConnection m_Conn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand m_SqlCommand = m_Conn.CreateCommand();
                string strSql;
                System.DateTime pValue;
                strSql = "SELECT Min(AVaRecTime) FROM " + KJAZipClassName.GetFullTableName(EnumTableName.EnumSensorAVaValue) + " WHERE SensorCode=@SensorCode AND MineCode=@MineCode AND GroupCode=@GroupCode";
                m_SqlCommand.Parameters.AddWithValue("@SensorCode", strSensorCode ?? "");
                m_SqlCommand.Parameters.AddWithValue("@MineCode", strMineCode ?? "");
                m_SqlCommand.Parameters.AddWithValue("@GroupCode", strGroupCode ?? "");
                using (m_Conn)
                {
                    m_SqlCommand.CommandText = strSql;
                    m_Conn.Open();
                    pValue = (System.DateTime)(m_SqlCommand.ExecuteScalar());
                    m_Conn.Close();
                }
                return pValue;
            }
            catch
            {
                return System.Convert.ToDateTime("1999-1-1 11:11:11");
            }
        }

        #region 数据处理相关函数

        /// <summary>
        /// 执行均值保存过程，用于将均值保存通过
        /// </summary>
        private string FunSaveData()
        {
            // Inserts one row with the current average formatted to two decimals and its record
            // time, both sent as text; it returns the SQL text on success or an empty string on
            // any failure, and FunAddData ignores the result.
            try
            {
                string strSql = "";
                SqlConnection m_Conn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand m_SqlCommand = m_Conn.CreateCommand();
                strSql = "INSERT INTO " + KJAZipClassName.GetFullTableName(EnumTableName.EnumSensorAVaValue) + "(SensorCode,MineCode,GroupCode,AvaValue,AVaRecTime) VALUES(@SensorCode,@MineCode,@GroupCode,@AvaValue,@AVaRecTime)";
                m_SqlCommand.Parameters.AddWithValue("@SensorCode", this.m_SensorCode ?? "");
                m_SqlCommand.Parameters.AddWithValue("@MineCode", this.m_strMineCode ?? "");
                m_SqlCommand.Parameters.AddWithValue("@GroupCode", this.m_strGroupCode ?? "");
                m_SqlCommand.Parameters.AddWithValue("@AvaValue", this.m_AVGInfo.ProAvgValue.ToString("#0.00"));
                m_SqlCommand.Parameters.AddWithValue("@AVaRecTime", this.m_AVGInfo.ProRecTime.ToString("yyyy-MM-dd HH:mm:ss"));
                using (m_Conn)
                {
                    m_SqlCommand.CommandText = strSql;
                    m_Conn.Open();
                    m_SqlCommand.ExecuteNonQuery();
                    m_Conn.Close();
                }
                return strSql;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 根据MinTime时间进行计算数据查找切断方式进行处理
        /// </summary>
        /// <param name="MinTime"></param>
        /// <returns></returns>
        private bool FunReNewDate(DateTime MinTime)
        {
            // Deletes this sensor's stored averages older than MinTime, sent as text in year-first
            // order; it returns false instead of throwing on failure, and FunAddData does not
            // check the result.
            try
            {
                SqlConnection m_Conn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand m_SqlCommand = m_Conn.CreateCommand();
                string strSql;
                strSql = "DELETE FROM " + KJAZipClassName.GetFullTableName(EnumTableName.EnumSensorAVaValue) + " WHERE SensorCode=@SensorCode AND MineCode=@MineCode AND GroupCode=@GroupCode AND AVaRecTime<@MinTime";
                m_SqlCommand.Parameters.AddWithValue("@SensorCode", this.m_SensorCode ?? "");
                m_SqlCommand.Parameters.AddWithValue("@MineCode", this.m_strMineCode ?? "");
                m_SqlCommand.Parameters.AddWithValue("@GroupCode", this.m_strGroupCode ?? "");
                m_SqlCommand.Parameters.AddWithValue("@MinTime", MinTime.ToString("yyyy-MM-dd HH:mm:ss"));
                using (m_Conn)
                {
                    m_SqlCommand.CommandText = strSql;
                    m_Conn.Open();
                    m_SqlCommand.ExecuteNonQuery();
                    m_Conn.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }


        #endregion
    }
}
