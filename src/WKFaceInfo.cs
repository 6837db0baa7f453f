/*
 * Builds a description of one working face from two database tables held in static fields that
 * every instance shares. The static constructor loads both tables through
 * FunRefreshInitDataTableCol, and that method can be called again later to reload them. Each
 * parameterized constructor first settles the face ID, either from its arguments or by finding the
 * face whose methane sensor columns hold a given code. It then gets the name if none was passed,
 * fills the list of methane sensor codes, and derives the active flag from the definition table.
 * Every lookup runs DataTable.Select on the cached tables and falls back to empty values when a
 * table is null or nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using IXVOTEC.MSRP.SystemConfig;
using IXVOTEC.MSRP.ZipName;
namespace IXVOTEC.MSRP.KJACommon
{
    #region 工作面信息类:WKFaceInfo
    /// <summary>
    /// 获取指定工作面信息
    /// </summary>
    [Serializable]
    public class WKFaceInfo
    {
        /// <summary>
        /// Becomes false only when the sensor-code constructor catches an exception. Every other
        /// path leaves it true, even when no face matches.
        /// </summary>
        private bool m_IsCreateCorrect = true;
        /// <summary>
        /// Static, so one copy serves every instance. Its rows are searched by FaceID and by the
        /// CH4Sensor1Code to CH4Sensor5Code columns. Static fields are not serialized with an
        /// instance.
        /// </summary>
        protected static DataTable m_WKFaceColTable = null;
        /// <summary>
        /// Static definition table read from the WKFaceDefine layer. It supplies FaceName and the
        /// State value that decides ProIsActive.
        /// </summary>
        protected static DataTable m_WKFaceDefineTable = null;
        protected string m_WKFaceName = "";
        protected string m_WKFaceID = "";

        /// <summary>
        /// Starts empty and is replaced by a five-entry list only when FunGetWKFaceInfo finds a row
        /// for the face.
        /// </summary>
        protected List<string> m_CH4SensorCodeCol=new List<string>(0);
        protected String m_CH4SensorCode1QiTou = "";//瓦斯1号
        protected String m_CH4SensorCode2HuiFeng = "";//瓦斯2号

        protected List<string> m_WindSpeedSensorCodeCol = new List<string>(0);
        protected string m_StateSensor = "";
        protected string m_PartWindEquSensorCode = "";
        protected bool m_IsWKFaceActive = false;
        //返回工作面 瓦斯传感器1集合
        //如果返回的Col维度为0则说明 此工作面没有此类传感器
        public List<string> ProRelationCH4SensorCodeCol
        {
            get
            {
                // Returns the internal list itself, so any change a caller makes to it shows up in
                // this object.
                return m_CH4SensorCodeCol;
            }
        }

        //返回工作面 风速传感器集合
        //如果返回的Col维度为0则说明 此工作面没有此类传感器
        public List<string> ProWindSpeedSensorCodeCol
        {
            get
            {
                return m_WindSpeedSensorCodeCol;
            }
        }
        //返回 运行状态传感器编号
        public string ProStateSensorCode
        {
            get
            {
                return m_StateSensor;
            }
        }

        //返回 局部风机传感器编号
        public string ProPartWindEquSensorCode
        {
            get
            {
                return m_PartWindEquSensorCode;
            }
        }

        /// <summary>
        /// 工作面名称
        /// </summary>
        public string ProWKFaceName
        {
            get
            {
                return m_WKFaceName;
            }
            set
            {
                m_WKFaceName=value;
            }
            
        }
        /// <summary>
        /// 工作面编号
        /// </summary>
        public string ProWKFaceID
        {
            get
            {
                return m_WKFaceID;
            }
            set
            {
                m_WKFaceID=value;
            }
            
        }
        /// <summary>
        /// 工作面 是否启用
        /// </summary>
        public bool ProIsActive
        {
            get
            {
                return m_IsWKFaceActive;
            }
        }

        /// <summary>
        /// 工作面  是否可正常创建对象
        /// </summary>
        public bool ProIsCreateCorrect
        {
            get
            {
                return m_IsCreateCorrect;
            }
        }

        /// <summary>
        /// 瓦斯传1
        /// </summary>
        public String CH4SensorCode1
        {
            get { return m_CH4SensorCode1QiTou; }
        }
        /// <summary>
        /// 瓦斯传2
        /// </summary>
        public String CH4SensorCode2
        {
            get { return m_CH4SensorCode2HuiFeng; }
        }
        /// <summary>
        /// 构造函数      根据工作面名称构造工作面对象
        /// </summary>
        /// <param name="strWKFaceName">工作面名称</param>
        public WKFaceInfo(string strWKFaceName, string strWKFaceID)
        {
                // The given name is stored as it is and is not checked against the definition
                // table. Only the sensor list and the active flag are looked up.
                m_WKFaceID = strWKFaceID;
                m_WKFaceName = strWKFaceName;
                FunGetWKFaceInfo(m_WKFaceID);
        }
        /// <summary>
        /// /构造函数      根据工作面编号构造工作面对象
        /// </summary>
        /// <param name="strWKFaceID">工作面编号</param>
        public WKFaceInfo(string strWKFaceID)
        {
            m_WKFaceID = strWKFaceID;
            // An unknown ID gives an empty name, an empty sensor list and ProIsActive false,
            // without raising an exception.
            m_WKFaceName = FunGetWKFaceName(m_WKFaceID);
            FunGetWKFaceInfo(m_WKFaceID);
        }
        /// <summary>
        /// 构造函数      根据传感器编号构造工作面对象
        /// </summary>
        /// <param name="strSensorCode">传感器编号</param>
        /// <param name="pSensorType">传感器类型 参考 EnuSensorType</param>
        /// <param name="IsSensor"></param>
        public WKFaceInfo(string strSensorCode, EnuSensorType pSensorType, bool IsSensor)
        {
            // Exceptions from the lookups are caught here and turn ProIsCreateCorrect false; an
            // example is a State cell that cannot be unboxed as Int16. A sensor code that matches
            // no face raises nothing: the ID becomes empty and the object still counts as created
            // correctly.
            try
            {
                m_WKFaceID = FunGetWKFaceCodeBySensorCode(strSensorCode, pSensorType);
                m_WKFaceName = FunGetWKFaceName(m_WKFaceID);
                FunGetWKFaceInfo(m_WKFaceID);
            }
            catch
            {
                m_IsCreateCorrect = false;
            }

        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public WKFaceInfo()
        {

        }

        #region-- 根据工作面编号 获取工作面名称 --
        /// <summary>
        /// 根据工作面编号 获取工作面名称
        /// </summary>
        /// <param name="strWKFaceCode"></param>
        /// <returns></returns>
        private string FunGetWKFaceName(string strWKFaceCode)
        {
            try
            {
                // Without a loaded definition table, the name falls back to an empty string
                // instead of failing.
                if (m_WKFaceDefineTable == null)
                {
                    return "";
                }
                // Only the first row that Select returns is used, so a FaceID that appears more
                // than once yields the name from that row alone.
                DataRow[] pr_SelectRows = m_WKFaceDefineTable.Select("FaceID='" + strWKFaceCode + "'");
                if (pr_SelectRows.Length > 0)
                {
                    DataRow pr_SelectRow = pr_SelectRows[0];
                    return pr_SelectRow["FaceName"].ToString();
                }
                return "";
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
        #endregion

        #region--根据传感器编号获取 工作面编号--
        /// <summary>
        /// 根据传感器编号获取 工作面编号
        /// </summary>
        /// <param name="strSensorCode">传感器编号</param>
        /// <param name="pSensorType">传感器类型 参考 EnuSensorType</param>
        /// <returns></returns>
        private string FunGetWKFaceCodeBySensorCode(string strSensorCode, EnuSensorType pSensorType)
        {
            try
            {
                if (m_WKFaceColTable == null)
                {
                    return "";
                }
                // The code is compared against all five methane columns in one filter. For
                // example, a code stored in CH4Sensor3Code of some face selects that face's row.
                string pr_Filter = "CH4Sensor1Code='" + strSensorCode + "' OR CH4Sensor2Code='"
                    + strSensorCode + "' OR CH4Sensor3Code='" +
                    strSensorCode + "' OR CH4Sensor4Code='"
                    + strSensorCode + "' OR CH4Sensor5Code='" +
                    strSensorCode + "'";
                DataRow[] pr_SelectRows = m_WKFaceColTable.Select(pr_Filter);
                if (pr_SelectRows.Length > 0)
                {
                    DataRow pr_SelectRow = pr_SelectRows[0];
                    // When several faces list the same sensor, only the FaceID of the first
                    // matched row is returned.
                    return pr_SelectRow["FaceID"].ToString();
                }
                return "";
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
        #endregion

        #region--根据工作面编号 初始化工作面信息--
        /// <summary>
        /// 根据工作面编号 初始化工作面信息
        /// </summary>
        /// <param name="strWKFaceCode"></param>
        private void FunGetWKFaceInfo(string strWKFaceCode)
        {
            try
            {
                // With no table, or no row for this ID, the method returns early. The empty sensor
                // list and ProIsActive false from the field initializers are then left as they
                // are.
                if (m_WKFaceColTable == null)
                {
                    return;
                }
                DataRow[] pr_SelectRows = m_WKFaceColTable.Select("FaceID='" + strWKFaceCode + "'");
                if (pr_SelectRows.Length == 0)
                {
                    return;
                }
                DataRow pr_LocalRow = pr_SelectRows[0];

                //初始化 工作面传感器集合
                m_CH4SensorCodeCol = new List<string>(0);
                // The list always gets exactly five entries, in column order. DBNull cells become
                // empty strings through ToString, so unused slots remain as empty codes and the
                // count never drops to zero.
                m_CH4SensorCodeCol.Add(pr_LocalRow["CH4Sensor1Code"].ToString());
                m_CH4SensorCodeCol.Add(pr_LocalRow["CH4Sensor2Code"].ToString());
                m_CH4SensorCodeCol.Add(pr_LocalRow["CH4Sensor3Code"].ToString());
                m_CH4SensorCodeCol.Add(pr_LocalRow["CH4Sensor4Code"].ToString());
                m_CH4SensorCodeCol.Add(pr_LocalRow["CH4Sensor5Code"].ToString());

                //工作面是否启用
                m_IsWKFaceActive = FunGetWKFaceIsActive(strWKFaceCode);
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
        #endregion

        #region -- 判断工作面是否启用 --
        /// <summary>
        /// 判断工作面是否启用
        /// </summary>
        /// <param name="strWKFaceCode">工作面code</param>
        /// <returns>true,用，false 不启用</returns>
        private bool FunGetWKFaceIsActive(string strWKFaceCode)
        {
            if (m_WKFaceDefineTable == null)
            {
                return false;
            }
            DataRow[] pr_SelectRows = m_WKFaceDefineTable.Select("FaceID='" + strWKFaceCode + "'");
            if (pr_SelectRows.Length > 0)
            {
                DataRow pr_SelectRow = pr_SelectRows[0];
                // The cast unboxes the cell and works only if the column holds Int16 values. State
                // 1 marks the face as disabled; any other value, for example 0, makes it active.
                if ((Int16)pr_SelectRow["State"] == 1)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        #endregion

        #region--刷新工作面信息 WKFaceInfo 为静态变量 每次查询信息时要使用此函数 刷新一次数据 并赋值--
        /// <summary>
        /// 刷新工作面初始化对象内容
        /// </summary>
        public static void FunRefreshInitDataTableCol()
        {
            // Any exception is discarded. After a failed reload the tables keep their earlier
            // contents, or stay null on the first load, and the lookups then return empty results.
            try
            {
                DataSet pr_Dataset = new DataSet();
                string tableName = "SensorTable";
                string sql = "SELECT * FROM " + ZipClassName.GetLayerFullName(EnumLayerName.WKFace);
                // Fill opens and closes the connection itself, and the using block disposes of the
                // connection afterwards.
                using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPDBConnString))
                {
                    SqlDataAdapter pr_SDAdapter = new SqlDataAdapter(sql, conn);
                    pr_SDAdapter.Fill(pr_Dataset, tableName);
                    m_WKFaceColTable = pr_Dataset.Tables[tableName];
                }
                // m_WKFaceColTable has already been replaced at this point. If this read throws,
                // the two static tables come from different refreshes.
                m_WKFaceDefineTable = FunGetWKFaceDefineTable();
            }
            catch
            { }
        }

        /// <summary>
        /// 获取工作面 定义表 WKFaceDefine
        /// </summary>
        public static DataTable FunGetWKFaceDefineTable()
        {
            // Failures here are rethrown to the caller. When the caller is
            // FunRefreshInitDataTableCol, they end up discarded.
            try
            {
                DataSet pr_Dataset = new DataSet();
                string tableName = "WKFaceDefine";
                DataTable WKFaceDefineTable = null;
                string sql = "SELECT * FROM " + ZipClassName.GetLayerFullName(EnumLayerName.WKFaceDefine);
                using (SqlConnection conn = new SqlConnection(MSRPBaseConfig.Instance.MSRPDBConnString))
                {
                    SqlDataAdapter pr_SDAdapter = new SqlDataAdapter(sql, conn);
                    pr_SDAdapter.Fill(pr_Dataset, tableName);
                    WKFaceDefineTable = pr_Dataset.Tables[tableName];
                }
                return WKFaceDefineTable;
            }
            catch (System.Exception e)
            {
                throw e;
            }
        }
        #endregion

        /// <summary>
        /// Runs once, before the first instance is created or any static member is used. The
        /// constructors can therefore rely on a load having been attempted.
        /// </summary>
        static WKFaceInfo()
        {
            FunRefreshInitDataTableCol();
        }

    }
    #endregion
}
