/*
 * Holds one plan for a working face: a start time, an effective period in hours, the creating user
 * and the row ID in the CannonPlanning table. Both constructors load the face's stored unused
 * plan. Callers then edit the properties and either insert a new row with
 * FunSaveUserCannonPlanningToDB or rewrite the loaded row with FunModifyCannonPlanning.
 * FunIsThisPlanEffect tests a time against the plan's window, and FunSetThisPlanUsed marks the row
 * used so later loads skip it. The face name is read on demand from a separate base database.
 */
using System;
using System.ComponentModel;
using System.Data.SqlClient;
using IXVOTEC.MSRP.KJASystemInfo;
using System.Windows.Forms;
using System.Data.OleDb;
using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.ZipName;

namespace IXVOTEC.MSRP.KJACommon
{
    /// <summary>
    /// Serializable lets instances go through BinaryFormatter, for example in
    /// KJACommonFunDefine.FunCloneObjectEx, which copies every field including m_PlanningID.
    /// </summary>
    [Serializable]
    public class KJAUserCannonPlanning
    {
        #region 变量定义
        protected string m_strRelationWKFaceCode="";
        protected string m_UserID = "";
        /// <summary>
        /// This is the start of the plan's window. It is written to SQL as yyyy-MM-dd HH:mm:ss
        /// text, so seconds are kept and fractions are dropped.
        /// </summary>
        protected DateTime m_CannonStartTime;
        /// <summary>
        /// Length of the window after m_CannonStartTime, in hours, as FunIsThisPlanEffect passes it
        /// to AddHours.
        /// </summary>
        protected int m_PlanningEffectTime = 0;
        /// <summary>
        /// -1 means no plan was loaded or saved. FunIsThisPlanEffect and FunSetThisPlanUsed depend
        /// on this value.
        /// </summary>
        protected int m_PlanningID = -1;
        /// <summary>
        /// Set from the server clock on save, and sent unchanged by FunModifyCannonPlanning.
        /// </summary>
        protected DateTime m_PlanningCreateTime;
        #endregion

        #region 属性定义
        [Browsable(false), Description("创建此放炮计划的用户的ID"), DisplayName("用户ID号")]
        public string ProUserID
        {
            get
            {
                return m_UserID;
            }
            set
            {
                m_UserID = value;
            }
        }
        [Description("工作面编码"), Browsable(false)]
        public string ProWKFaceCode
        {
            get
            {
                return m_strRelationWKFaceCode;
            }
            set
            {
                m_strRelationWKFaceCode = value;
            }
        }
        [Description("工作面名称"), DisplayName("工作面名称")]
        public string ProWKFaceName
        {
            get
            {
                // Each read runs a query against the base database, and an unknown face or a
                // failed lookup gives an empty name.
                return FunGetWKFaceName(m_strRelationWKFaceCode);
            }
        }
        [Description("计划放炮开始时间"), DisplayName("放炮开始时间")]
        public DateTime ProPlanningCannonStartTime
        {
            get
            {
                return m_CannonStartTime;
            }
            set
            {
                m_CannonStartTime = value;
            }
        }
        /// <summary>
        /// Only stored and returned; nothing in this class reads it.
        /// </summary>
        private bool m_IsNewPlan=false;
        [Browsable(false)]
        public bool ProIsNewPlan
        {
            get
            {
                return m_IsNewPlan;
            }
            set
            {
                m_IsNewPlan = value;
            }
        }
        [Description("从汇报放炮的时间开始计算，此汇报的有效时间。"), DisplayName("汇报有效时间(小时)")]
        public int ProPlanningEffectTimeInterv
        {
            get
            {
                return m_PlanningEffectTime;
            }
            set
            {
                m_PlanningEffectTime = value;
            }
        }

        [Browsable(false)]
        public DateTime ProPlanningCreateTime
        {
            get
            {
                return m_PlanningCreateTime;
            }
            set
            {
                m_PlanningCreateTime = value;
            }
        }

        /// <summary>
        /// Read-only: only loading in the constructor or FunSaveUserCannonPlanningToDB changes it.
        /// </summary>
        [Browsable(false)]
        public int ProPlanningID
        {
            get
            {
                return m_PlanningID;
            }
        }
        #endregion

        /// <summary>
        /// The user ID is set before loading, so a given ID is kept and the stored one does not
        /// replace it. Load errors are not caught and leave the constructor as exceptions.
        /// </summary>
        public KJAUserCannonPlanning(string strWKFaceCode,string strUserID)
        {
            m_strRelationWKFaceCode = strWKFaceCode;
            m_UserID = strUserID;
            FunReadLatestCannonPlanning(strWKFaceCode);

        }
        /// <summary>
        /// With no user ID given, m_UserID stays empty, and FunReadLatestCannonPlanning copies the
        /// stored plan's UserID.
        /// </summary>
        public KJAUserCannonPlanning(string strWKFaceCode)
        {
            m_strRelationWKFaceCode = strWKFaceCode;
            FunReadLatestCannonPlanning(strWKFaceCode);
        }

        /// <summary>
        /// 保存放炮计划到数据库
        /// </summary>
        public void FunSaveUserCannonPlanningToDB()
        {
            // A failed save is passed on to the caller.
            SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
            SqlCommand SqlCmd = DBConn.CreateCommand();
            // The creation time comes from the server, so plans from different clients are ordered
            // by one clock. The same value is written to the row and kept in the field.
            DateTime pCurrentTime = KJACommonFunDefine.FunGetServerCurrentDate();
            m_PlanningCreateTime = pCurrentTime;
            string strInsert;
            // The face's unused plans are removed in the same transaction as the insert, so at
            // most one unused plan per face exists after saving, and a refused insert keeps the
            // old plan. Used plans are left in place.
            strInsert = "SET XACT_ABORT ON; BEGIN TRANSACTION; DELETE FROM " + KJAZipClassName.GetFullTableName(EnumTableName.CannonPlanning) + " WHERE WKFaceCode=@WKFaceCode AND IsUsed=0; "
                      + "INSERT INTO " + KJAZipClassName.GetFullTableName(EnumTableName.CannonPlanning);
            // New plans are stored with IsUsed=0, and the new ID is read back into ProPlanningID.
            strInsert += (" (UserID,WKFaceCode,CannonStartTime,PlaningEffectTime,IsUsed,PlanningCreateTime,WKFaceName)VALUES(@UserID,@WKFaceCode,'"
                        + m_CannonStartTime.ToString("yyyy-MM-dd HH:mm:ss") + "'," + m_PlanningEffectTime.ToString()
                        + ",0,'" + pCurrentTime.ToString("yyyy-MM-dd HH:mm:ss") + "',@WKFaceName); SELECT CAST(SCOPE_IDENTITY() AS int); COMMIT TRANSACTION");
            SqlCmd.Parameters.AddWithValue("@UserID", m_UserID ?? "");
            SqlCmd.Parameters.AddWithValue("@WKFaceCode", m_strRelationWKFaceCode ?? "");
            // @WKFaceName is the face name from the base database, or an empty string if that
            // lookup fails.
            SqlCmd.Parameters.AddWithValue("@WKFaceName", FunGetWKFaceName(m_strRelationWKFaceCode));
            using (DBConn)
            {
            SqlCmd.CommandText = strInsert;
            DBConn.Open();
            // The value from SELECT CAST(SCOPE_IDENTITY() AS int) becomes the plan ID, so later
            // modify and mark-used calls target exactly this row.
            m_PlanningID = (int)SqlCmd.ExecuteScalar();
            DBConn.Close();
            }
        }

        /// <summary>
        /// 修改放炮计划
        /// </summary>
        public void FunModifyCannonPlanning()
        {
            try
            {
                SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand SqlCmd = DBConn.CreateCommand();
                DateTime pCurrentTime = KJACommonFunDefine.FunGetServerCurrentDate();
                string strInsert;
                // The row is matched by RID, so with m_PlanningID still -1 no row changes. Every
                // error, including a connection failure, is swallowed, so the caller gets no sign
                // of failure.
                strInsert = "UPDATE " + KJAZipClassName.GetFullTableName(EnumTableName.CannonPlanning);
                // Only this plan's row is rewritten, and IsUsed is reset to 0.
                strInsert += " SET UserID=@UserID,WKFaceCode=@WKFaceCode,CannonStartTime='" + m_CannonStartTime.ToString("yyyy-MM-dd HH:mm:ss")
                           + "',PlaningEffectTime=" + m_PlanningEffectTime.ToString() + ",IsUsed=0,PlanningCreateTime='" + m_PlanningCreateTime.ToString("yyyy-MM-dd HH:mm:ss") 
                           + "',WKFaceName=@WKFaceName WHERE RID=@RID";
                SqlCmd.Parameters.AddWithValue("@RID", m_PlanningID);
                SqlCmd.Parameters.AddWithValue("@UserID", m_UserID ?? "");
                SqlCmd.Parameters.AddWithValue("@WKFaceCode", m_strRelationWKFaceCode ?? "");
                SqlCmd.Parameters.AddWithValue("@WKFaceName", ProWKFaceName);
                using (DBConn)
                {
                SqlCmd.CommandText = strInsert;
                DBConn.Open();
                SqlCmd.ExecuteNonQuery();
                DBConn.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 删除放炮计划
        /// </summary>
        public void FunDeleteCannonPlan()
        {
            try
            {
                SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand SqlCmd = DBConn.CreateCommand();
                string strDelete;
                // Removes every unused plan of this face, not only the loaded row. m_PlanningID
                // and the other fields keep their values. Errors are rethrown to the caller.
                strDelete = "DELETE FROM " + KJAZipClassName.GetFullTableName(EnumTableName.CannonPlanning) + " WHERE WKFaceCode=@WKFaceCode AND IsUsed=0";
                SqlCmd.Parameters.AddWithValue("@WKFaceCode", m_strRelationWKFaceCode ?? "");
                using (DBConn)
                {
                SqlCmd.CommandText = strDelete;
                DBConn.Open();
                SqlCmd.ExecuteNonQuery();
                DBConn.Close();
                }
            }
            catch(Exception  pErr)
            {
                throw pErr; 
            }
        }

        /// <summary>
        /// 读取某一个工作面最近一次的放炮计划
        /// </summary>
        /// <param name="strWKFaceID"></param>
        private void FunReadLatestCannonPlanning(string strWKFaceID)
        {
            SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
            SqlCommand SqlCmd = DBConn.CreateCommand();
            SqlDataReader pDataReader;
            string strSelect;
            // TOP 1 with ascending PlanningCreateTime picks the earliest-created unused plan of
            // the face. With no match the fields keep their values and m_PlanningID stays -1.
            // There is no catch, so errors leave the constructor.
            strSelect = "SELECT TOP 1 * FROM " + KJAZipClassName.GetFullTableName(EnumTableName.CannonPlanning) + " WHERE WKFaceCode=@WKFaceCode AND IsUsed=0 ORDER BY PlanningCreateTime";
            SqlCmd.Parameters.AddWithValue("@WKFaceCode", strWKFaceID ?? "");
            using (DBConn)
            {
                SqlCmd.CommandText = strSelect;
                DBConn.Open();
                pDataReader = SqlCmd.ExecuteReader();
                while (pDataReader.Read())
                {
                    m_PlanningCreateTime = Convert.ToDateTime(pDataReader["PlanningCreateTime"].ToString());
                    // The direct int casts need PlaningEffectTime and RID to be int columns, and a
                    // NULL in either throws.
                    m_PlanningEffectTime = ((int)pDataReader["PlaningEffectTime"]);
                    m_CannonStartTime = Convert.ToDateTime(pDataReader["CannonStartTime"].ToString());
                    m_PlanningID = (int)pDataReader["RID"];
                    // Only an object built without a user ID takes the stored UserID.
                    if (m_UserID == "")
                        m_UserID = pDataReader["UserID"].ToString();
                }
                DBConn.Close();
            }
        }
        /// <summary>
        /// 根据工作面编码，获取工作面名称
        /// </summary>
        /// <param name="strWKFaceCode"></param>
        /// <returns></returns>
        private string FunGetWKFaceName(string strWKFaceCode)
        {
            try
            {
                // Uses MSRPBaseConfig's connection string and a layer table named by ZipClassName,
                // not the KJA database. A missing face or any error gives an empty string.
                SqlConnection DBConn = new SqlConnection(MSRPBaseConfig.Instance.MSRPDBConnString);
                SqlCommand SqlCmd = DBConn.CreateCommand();
                string strSql;
                string strReturnValue;
                strSql = "SELECT FaceName FROM " + ZipClassName.GetLayerFullName(EnumLayerName.WKFaceInfo) + " WHERE FaceID=@FaceID";
                SqlCmd.Parameters.AddWithValue("@FaceID", strWKFaceCode ?? "");
                strReturnValue = "";
                using (DBConn)
                {
                    SqlCmd.CommandText = strSql;
                    DBConn.Open();
                    strReturnValue = SqlCmd.ExecuteScalar().ToString();
                    DBConn.Close();
                }
                return strReturnValue;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 设置当前方案已经使用了
        /// </summary>
        public void FunSetThisPlanUsed()
        {
            try
            {
                SqlConnection DBConn = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlCommand SqlCmd = DBConn.CreateCommand();
                // Targets the RID loaded at construction or read back on save. With m_PlanningID at
                // -1 no row matches, and errors are ignored.
                string strUpdate = "UPDATE " + KJAZipClassName.GetFullTableName(EnumTableName.CannonPlanning) + " SET IsUsed=1 WHERE RID=" + ProPlanningID.ToString();
                using (DBConn)
                {
                SqlCmd.CommandText = strUpdate;
                DBConn.Open();
                SqlCmd.ExecuteNonQuery();
                DBConn.Close();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 判断放炮时间是否处于正确时间
        /// </summary>
        /// <param name="pCannonTime"></param>
        /// <returns></returns>
        public bool FunIsThisPlanEffect(DateTime pCannonTime)
        {
            // Without a loaded or saved plan there is no window, so every time is rejected.
            if (m_PlanningID == -1)
                return false;
            // Times from the start through start plus m_PlanningEffectTime hours pass, both ends
            // included. Example: start 08:00 with 2 hours accepts 08:00 through 10:00 and rejects
            // 10:01.
            if (m_CannonStartTime <= pCannonTime && m_CannonStartTime.AddHours(m_PlanningEffectTime) >= pCannonTime)
                return true;
            // The hour before the start also passes, so the same plan accepts 07:00 but rejects
            // 06:59.
            if (m_CannonStartTime > pCannonTime && m_CannonStartTime.AddHours(-1) <= pCannonTime)
                return true;
            return false;
        }
    }
}
