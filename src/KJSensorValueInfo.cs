/*
 * Holds the latest real-time reading of one sensor of a mine and group, with the state, operation
 * text and record time derived from it. It also has slots for peak, width and change-rate figures
 * set by other code. Two methods parse a data row into the value and a SensorState.
 * FunGetSensorDetailInfo serves limit settings from a static cache, refilled whenever another mine
 * or group asks. The static GetAllSensorValueInfoInKJA builds one instance per real-data row, and
 * each instance creates a KJASensorTargetCaculateInfo that queries the database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.KJACommon
{
    [Serializable]
    public class KJSensorValueInfo : IKJSensorValueInfo
    {
        /// <summary>
        /// Its sign drives the state in AddKJValueToOBJByDataRow: above 0 is normal, 0 is error
        /// data and below 0 is stopped; FunAddKJAValueToOBJ sets -1 for non-numeric text.
        /// </summary>
        private float m_RealDataValue = 0f;
        /// <summary>
        /// Public static field shared by all instances and also exposed through KJConnTypeValue.
        /// </summary>
        public static KJSystemDBType m_KJConnType;	                        // 用户连接类型

        string m_strMineCode;
        string m_strGroupCode;
        KJASystemParameterSetting m_SysParaInfo;
        bool m_SensorIsNew;
        string m_strSensorUnit;
        string m_strSensorCode;		                // 传感器编码
        string m_OperValue;			                // 数据
        string m_RecTime;			                // 接收时间
        bool m_Color;				                // 颜色
        int m_Perp;					                // 优先级
        bool m_Flag;				                // 是否可以删除 ---0不可 1应该 -1立即
        private string m_strLastOperTime = "";           //最后记日志时间
        private string m_LastSaveToHistoryTime = "";    // 最后保存时间
        private SensorState m_CurentState;              // 当前传感器状态
        private bool m_IsActive = false;
        private string m_WKFaceName = "";               // 所属工作面名称
        private string m_WKFaceID = "";                 // 所属工作面ID
        private bool m_IsOver = false;                  // 是否已经判断为异常
        /// <summary>
        /// -1 marks no value; ProHasPeakRatio and ProHasWidthRatio report true only above 0, so 0
        /// also counts as absent.
        /// </summary>
        private float m_PeakRatio = -1; 
        private float m_WidthRatio = -1; 
        /// <summary>
        /// These start at 0, so their ProHas properties stay false until a positive value is set; a
        /// negative value also reads as absent.
        /// </summary>
        private double m_V30;                            // 30秒内瓦斯变换幅度
        private double m_V60;                            // 60秒内瓦斯变换幅度
        private double m_KV;                             // 瓦斯浓度变换比率
        private IKJASensorTargetCaculateInfo m_SensorTargetInfo;
        private double m_LastValue = -1;

        public string GetSensorCode
        {
            get { return m_strSensorCode; }
        }

        public float RealDataValue
        {
            get { return m_RealDataValue; }
            set { m_RealDataValue = value; }
        }


        public string ProOperValue
        {
            get { return m_OperValue; }
            set { m_OperValue = value; }
        }
        public string RecTimeValue
        {
            get { return m_RecTime; }
            set { m_RecTime = value; }
        }
        public bool ColorValue
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
        public int PrepValue
        {
            get { return m_Perp; }
            set { m_Perp = value; }
        }
        public bool FlagValue
        {
            get { return m_Flag; }
            set { m_Flag = value; }
        }
        public string ProSensorUnit
        {
            get
            {
                return m_strSensorUnit;
            }
            set
            {
                m_strSensorUnit = value;
            }
        }

        public SensorState ProSensorStateValue
        {
            get
            {
                return m_CurentState;
            }
            set
            {
                m_CurentState = value;
            }
        }
        public string ProLastSensorOperTimeValue
        {
            get
            {
                return m_strLastOperTime;
            }
            set
            {
                m_strLastOperTime = value;
            }
        }

        public string ProLastSaveToHistoryTime
        {
            get { return m_LastSaveToHistoryTime; }
            set { m_LastSaveToHistoryTime = value; }
        }

        public static KJSystemDBType KJConnTypeValue
        {
            get { return m_KJConnType; }
            set { m_KJConnType = value; }
        }
        public bool ProIsActive
        {
            get
            {
                return m_IsActive;
            }
            set
            {
                m_IsActive = value;
            }
        }

        /// <summary>
        /// 所属工作面名称
        /// </summary>
        public string ProWKFaceName
        {
            get
            {
                return m_WKFaceName;
            }
            set
            {
                m_WKFaceName = value;
            }
        }
        /// <summary>
        /// 是否已经发现异常
        /// </summary>
        public bool ProIsOver
        {
            get
            {
                return m_IsOver;
            }
            set
            {
                m_IsOver = value;
            }
        }
        /// <summary>
        /// 所属工作面ID
        /// </summary>
        public string ProWKFacID
        {
            get
            {
                return m_WKFaceID;
            }
            set
            {
                m_WKFaceID = value;
            }
        }

        public bool ProHasPeakRatio
        {
            get
            {
                if (m_PeakRatio > 0) return true; else return false;
            }
        }

        public float ProPeakRatio
        {
            set
            {
                m_PeakRatio = value;
            }
            get
            {
                return m_PeakRatio;
            }
        }
        public bool ProHasWidthRatio
        {
            get
            {
                if (m_WidthRatio > 0) return true; else return false;
            }
        }

        public float ProWidthRatio
        {
            set
            {
                m_WidthRatio = value;
            }
            get
            {
                return m_WidthRatio;
            }
        }

        public bool ProHasV30
        {
            get
            {
                if (m_V30 > 0) return true; else return false;
            }
        }

        public double ProV30
        {
            set
            {
                m_V30 = value;
            }
            get
            {
                return m_V30;
            }
        }
        public bool ProHasV60
        {
            get
            {
                if (m_V60 > 0) return true; else return false;
            }
        }

        public double ProV60
        {
            set
            {
                m_V60 = value;
            }
            get
            {
                return m_V60;
            }
        }
        public bool ProHasKV
        {
            get
            {
                if (m_KV > 0) return true; else return false;
            }
        }

        public double ProKV
        {
            set
            {
                m_KV = value;
            }
            get
            {
                return m_KV;
            }
        }

        public IKJASensorTargetCaculateInfo ProSensorTargetInfo
        {
            get { return m_SensorTargetInfo; }
            set { m_SensorTargetInfo = value; }
        }
        public bool ProSensorIsNew
        {
            get { return m_SensorIsNew; }
            set { m_SensorIsNew = value; }
        }

        public double ProLastValue
        {
            get { return m_LastValue; }
            set { m_LastValue = value; }
        }

        /// <summary>
        /// The unit is not set here, so ProSensorUnit stays null until a caller assigns it, and
        /// AddKJValueToOBJByDataRow passes it to the value conversion; creating the target info
        /// runs a database query.
        /// </summary>
        public KJSensorValueInfo(string strSensorCode, string strMineCode, string strGroupCode, KJASystemParameterSetting pSysParaInfo)
        {
            m_strSensorCode = strSensorCode;
            m_strGroupCode = strGroupCode;
            m_strMineCode = strMineCode;
            m_SysParaInfo = pSysParaInfo;
            m_SensorIsNew = false;
            m_SensorTargetInfo = new KJASensorTargetCaculateInfo(strSensorCode, strMineCode, strGroupCode, pSysParaInfo);
        }


        public string CheckSensorValue()
        {
            return m_strSensorCode;
        }

        /// <summary>
        /// Column names are mapped through GetKJSysFixFieldNameByFieldName for the real-data table.
        /// A row for another sensor, or with the same RecTime text as the last accepted row, sets
        /// the state to EnumBSTop and returns false, so each reading is processed once.
        /// </summary>
        public bool AddKJValueToOBJByDataRow(DataRow KJRealDataRow)
        {
            try
            {
                string strTempValue;
                string fixSensorCode = KJAZipClassName.GetKJSysFixFieldNameByFieldName("SensorCode", EnumTableName.KJAREALDATA.ToString());
                string fixDataValue = KJAZipClassName.GetKJSysFixFieldNameByFieldName("DataValue", EnumTableName.KJAREALDATA.ToString());
                string fixRecTime = KJAZipClassName.GetKJSysFixFieldNameByFieldName("RecTime", EnumTableName.KJAREALDATA.ToString());
                // The row's code is trimmed but the stored code is not, so a stored code with
                // surrounding spaces never matches.
                if (KJRealDataRow[fixSensorCode].ToString().Trim() != m_strSensorCode || KJRealDataRow[fixRecTime].ToString() == m_RecTime)
                {
                    m_CurentState = SensorState.EnumBSTop;
                    return false;
                }
                strTempValue = KJRealDataRow[fixDataValue].ToString();
                // Example: text 12.5 converting to 12.5 gives the normal state with a fixed
                // operation text; a result of 0 gives error data, keeps the raw text as operation
                // value and sets the last operation time; a negative result gives the stopped
                // state. What FunChangeStrToSingle returns for bad text decides the branch.
                m_RealDataValue = KJAZipClassName.FunChangeStrToSingle(strTempValue, m_strSensorUnit);
                if (m_RealDataValue > 0)
                {
                    //应该是正常数据
                    m_OperValue = "实时值传送";
                    m_CurentState = SensorState.EnumZcdc;
                }
                else
                {
                    if (m_RealDataValue == 0)
                    {
                        m_OperValue = strTempValue;
                        m_CurentState = SensorState.EnumErrorData;
                        m_strLastOperTime = KJRealDataRow[fixRecTime].ToString();
                    }
                    else
                    {
                        m_OperValue = "停止";
                        m_CurentState = SensorState.EnumBSTop;//不上传
                        m_strLastOperTime = KJRealDataRow[fixRecTime].ToString();
                    }
                }
                // RecTime is stored for every accepted row, and it is what the duplicate check
                // above compares against next time; color, priority and flag are reset to fixed
                // values.
                m_RecTime = KJRealDataRow[fixRecTime].ToString();
                m_Color = true;
                m_Perp = 0;
                m_Flag = false;

                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Uses the fixed column names DataValue and RecTime and has no code or duplicate check.
        /// IsNumeric writes the parsed value into m_RealDataValue by reference. Non-numeric text
        /// gives error data with the value forced to -1, the raw text as operation value and the
        /// last operation time set. Color, priority and flag are left unchanged; false comes only
        /// from an exception such as a missing column.
        /// </summary>
        public bool FunAddKJAValueToOBJ(DataRow KJADataRow)
        {
            try
            {
                string strTempValue = KJADataRow["DataValue"].ToString();
                if (KJAZipClassName.IsNumeric(strTempValue, ref m_RealDataValue))
                {
                    //应该是正常数据
                    m_OperValue = "实时值传送";
                    m_CurentState = SensorState.EnumZcdc;
                }
                else
                {
                    m_CurentState = SensorState.EnumErrorData;
                    m_OperValue = strTempValue;
                    m_RealDataValue = -1;
                    m_strLastOperTime = KJADataRow["RecTime"].ToString();
                }
                m_RecTime = KJADataRow["RecTime"].ToString();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Fills the shared static cache on first use, when it is empty, or when it holds another
        /// mine or group, and makes a fresh settings object for codes it lacks.
        /// </summary>
        public KJASensorSettingInfo FunGetSensorDetailInfo(string strSensorCode)
        {
            try
            {
                KJASensorSettingInfo tempSetting;
                // The cache is refilled when it is empty or its first entry belongs to another
                // mine or group. Entries store trimmed codes, hence the Trim here. A refill that
                // finds no rows leaves it empty, so the next call queries again.
                if (m_SensorDetailInfoCol == null || m_SensorDetailInfoCol.Count < 1
                    || m_SensorDetailInfoCol.Values[0].ProMineCode != m_strMineCode.Trim() || m_SensorDetailInfoCol.Values[0].ProGroupCode != m_strGroupCode.Trim())
                    m_SensorDetailInfoCol = FunGetSensorIndexObjInfo(this.m_strMineCode, m_strGroupCode);
                // The SortedList indexer throws KeyNotFoundException for an unknown code rather
                // than returning null, so unknown codes reach the catch, which builds settings
                // through the database-backed constructor without adding them to the cache.
                tempSetting = m_SensorDetailInfoCol[strSensorCode];
                if (tempSetting == null)
                    return new KJASensorSettingInfo(strSensorCode, m_strGroupCode, m_strMineCode);
                else
                    return tempSetting;
            }
            catch
            {
                return new KJASensorSettingInfo(strSensorCode, m_strGroupCode, m_strMineCode);
            }
        }


        /// <summary>
        /// Static cache shared by all instances; it holds the settings of the mine and group that
        /// asked last.
        /// </summary>
        public static System.Collections.Generic.SortedList<string, KJASensorSettingInfo> m_SensorDetailInfoCol = new System.Collections.Generic.SortedList<string, KJASensorSettingInfo>();

        /// <summary>
        /// Builds a new list from KJAZipClassName.FunGetSensorIndexTab; a null or empty table gives
        /// an empty list. Each row goes through the settings constructor, which runs its own
        /// definition query and replaces the shared definition table, and is then overwritten from
        /// the row. A repeated SensorCode makes Add throw, and with no catch here the exception
        /// reaches the caller.
        /// </summary>
        public static System.Collections.Generic.SortedList<string, KJASensorSettingInfo> FunGetSensorIndexObjInfo(string strMineCode, string strGroupCode)
        {
            System.Collections.Generic.SortedList<string, KJASensorSettingInfo> m_IndexCol = new System.Collections.Generic.SortedList<string, KJASensorSettingInfo>();
            DataTable pSensorIndexSet = KJAZipClassName.FunGetSensorIndexTab(strMineCode, strGroupCode);
            if (pSensorIndexSet == null || pSensorIndexSet.Rows.Count < 1)
                return m_IndexCol;
            for (int i = 0; i < pSensorIndexSet.Rows.Count; i++)
            {
                string strSensorCode = pSensorIndexSet.Rows[i]["SensorCode"].ToString();
                KJASensorSettingInfo pIndexObj = new KJASensorSettingInfo(strSensorCode, strGroupCode,strMineCode);
                pIndexObj.FunSetSensorProByTableRow(pSensorIndexSet.Rows[i]);
                m_IndexCol.Add(strSensorCode, pIndexObj);
            }
            return m_IndexCol;
        }

        /// <summary>
        /// Loads the whole real-data table of the mine and group and returns a Hashtable keyed by
        /// sensor code, or null if the load fails; each row builds its own instance, so each row
        /// also costs a query for its target info.
        /// </summary>
        public static System.Collections.Hashtable GetAllSensorValueInfoInKJA(string strMineCode, string strGroupCode, KJASystemParameterSetting pSysParaInfo, System.Collections.Generic.SortedList<string, string> pSensorUnitList)
        {
            try
            {
                SqlConnection pDBConnection = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlDataAdapter pDBAdapter;
                DataSet pDataSet = new DataSet();
                DataTable pRealDataTable;
                string strSQL;
                strSQL = "SELECT * FROM " + KJAZipClassName.GetFullTableName(EnumTableName.KJAREALDATA, strMineCode, strGroupCode);
                using (pDBConnection)
                {
                    pDBConnection.Open();
                    pDBAdapter = new SqlDataAdapter(strSQL, pDBConnection);
                    pDBAdapter.Fill(pDataSet, "KJARealDataTable");
                    pRealDataTable = pDataSet.Tables["KJARealDataTable"];
                    pDBConnection.Close();
                }
                System.Collections.Hashtable m_KJCol = new System.Collections.Hashtable();
                for (int i = 0; i < pRealDataTable.Rows.Count; i++)
                {
                    try
                    {
                        DataRow KJRealDataRow = pRealDataTable.Rows[i];
                        string strTempSensorCode = KJRealDataRow["SensorCode"].ToString();
                        KJSensorValueInfo tempObj = new KJSensorValueInfo(strTempSensorCode, strMineCode, strGroupCode, pSysParaInfo);
                        tempObj.RecTimeValue = KJRealDataRow["RecTime"].ToString();
                        // The double unbox needs the DataValue column to hold double values; any
                        // other type or a null throws, and the inner catch skips that row.
                        tempObj.RealDataValue = (float)((double)KJRealDataRow["DataValue"]);
                        // Only the text 1 gives true; priority 1 and flag true are fixed for
                        // objects built here.
                        tempObj.ColorValue = KJRealDataRow["Color"].ToString() == "1";
                        tempObj.PrepValue = 1;
                        tempObj.FlagValue = true;
                        // On a unit miss, the list is reloaded from the database into the local
                        // parameter, so later rows use the fresh list while the caller's list
                        // stays as passed. A code still missing makes the indexer throw, and the
                        // unit becomes empty.
                        if (pSensorUnitList.ContainsKey(strTempSensorCode))
                            tempObj.ProSensorUnit = pSensorUnitList[strTempSensorCode].ToString();
                        else
                        {
                            try
                            {
                                pSensorUnitList = KJAZipClassName.FunGetSensorUnitList(strMineCode, strGroupCode);
                                tempObj.ProSensorUnit = pSensorUnitList[strTempSensorCode].ToString();
                            }
                            catch
                            {
                                tempObj.ProSensorUnit = "";
                            }
                        }
                        // A repeated sensor code makes Hashtable.Add throw and the inner catch
                        // skips that row, so the first row for a code wins.
                        m_KJCol.Add(tempObj.GetSensorCode, tempObj);
                    }
                    catch
                    {
                        
                    }
                }
                return m_KJCol;
            }
            catch (Exception)
            {

                return null;
            }
        }

    }
}
