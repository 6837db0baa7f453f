/*
 * Holds one sensor's alarm, power-cut and range limits plus its curve-drawing options, with
 * attributes that group and label the properties for a property grid. The constructor loads the
 * sensor definition rows for a mine and group, which is sensor info joined to sensor types. It
 * copies the row matching the sensor code into the limit fields, or applies FunDefaultSetting when
 * loading fails or no row matches. FunSetSensorProByTableRow fills an object from a row the caller
 * already holds, converting each value on its own. The definition table is static, so every
 * construction replaces the one seen by all instances.
 */
using System;
using System.ComponentModel;
using System.Data;
using IXVOTEC.MSRP.KJASystemInfo;
using System.Data.SqlClient;
using System.Drawing;

namespace IXVOTEC.MSRP.KJACommon
{
    [Serializable]
    public class KJASensorSettingInfo
    {
        protected string m_strSensorCode;
        protected bool m_IsDisplay;
        protected string m_strMineCode;
        protected string m_strGroupCode;
        protected string m_strSensorAdress;
        protected string m_strSensorType;

        /// <summary>
        /// Static and reassigned by every constructor call and by ProSensorDefineTable, so it holds
        /// whatever mine and group were loaded last, which may differ from this instance's own
        /// codes.
        /// </summary>
        private static DataTable m_SensorDefineTable;
        private DataTable m_SensorTypeTable;
        private float m_Downdfz;//     // 下限断电恢复值
        private float m_Donwddz;//	    // 下限断电值
        private float m_Upddz;	//	    // 上限断电值
        private float m_UpAlarm;//	    // 上限报警值
        private float m_Updfz;//	    // 上限断电恢复值
        private float m_UpAlarmNo;//    // 上限报警解除值
        private float m_DownAlarm;//    // 下限报警值
        private float m_DownAlarmNo;//  // 下限报警解除值

        private int m_MaxMeasure;//	    // 量程
        private string m_SensorUnit;// 单位


        /// <summary>
        /// Category and DisplayName only group and label properties in a property grid; this unit
        /// has no setter, so it changes only through the loading methods or FunDefaultSetting.
        /// </summary>
        [CategoryAttribute("专业属性设置"), DisplayName("单位")]
        public string ProSensorUnit
        {
            get { return m_SensorUnit; }
        }

        [CategoryAttribute("专业属性设置"), DisplayName("量程")]
        public int ProMaxMeasure
        {
            get { return m_MaxMeasure; }
            set { m_MaxMeasure = value; }
        }
        [CategoryAttribute("专业属性设置"), DisplayName("下限报警解除值")]
        public float ProDownAlarmNo
        {
            get { return m_DownAlarmNo; }
            set { m_DownAlarmNo = value; }
        }
        [CategoryAttribute("专业属性设置"), DisplayName("下限报警值")]
        public float ProDownAlarm
        {
            get { return m_DownAlarm; }
            set { m_DownAlarm = value; }
        }
        [CategoryAttribute("专业属性设置"), DisplayName("上限报警值")]
        public float ProUpAlarm
        {
            get { return m_UpAlarm; }
            set { m_UpAlarm = value; }
        }
        [CategoryAttribute("专业属性设置"), DisplayName("上限报警解除值")]
        public float ProUpAlarmNo
        {
            get { return m_UpAlarmNo; }
            set { m_UpAlarmNo = value; }
        }
        [CategoryAttribute("专业属性设置"), DisplayName("上限断电恢复值")]
        public float ProUpdfz
        {
            get { return m_Updfz; }
            set { m_Updfz = value; }
        }
        [CategoryAttribute("专业属性设置"), DisplayName("上线断电值")]
        public float ProUpddz
        {
            get { return m_Upddz; }
            set { m_Upddz = value; }
        }

        [CategoryAttribute("专业属性设置"), DisplayName("下限断电恢复值")]
        public float ProDowndfz
        {
            get { return m_Downdfz; }
            set { m_Downdfz = value; }
        }
        [CategoryAttribute("专业属性设置"), DisplayName("下线断电值")]
        public float ProDownddz
        {
            get { return m_Donwddz; }
            set { m_Donwddz = value; }
        }
        /// <summary>
        /// Read-only here; the code comes from the constructor and is replaced only by
        /// FunSetSensorProByTableRow.
        /// </summary>
        [CategoryAttribute("曲线设置"), DisplayName("传感器编码")]
        public string ProSensorCode
        {
            get { return m_strSensorCode; }
        }

        private float m_LineWidth = 1;
        /// <summary>
        /// Hidden from the grid; the getter builds a new Pen from the stored color and width on
        /// each call, so the caller owns and should dispose it, and the setter keeps only the width
        /// and color of the pen it is given.
        /// </summary>
        [BrowsableAttribute(false)]
        public Pen ProSensorDipPen
        {
            get
            {
                return new Pen(m_LineColor, m_LineWidth);
            }
            set
            {
                m_LineWidth = value.Width;
                m_LineColor = value.Color;
            }
        }
        /// <summary>
        /// Shares m_LineWidth with ProSensorDipPen, so a width set here shows in the next pen built
        /// there.
        /// </summary>
        [CategoryAttribute("曲线设置"), DisplayName("线宽")]
        public float LineWidth
        {
            set { m_LineWidth = value; }
            get { return m_LineWidth; }
        }

        protected System.Drawing.Color m_LineColor = Color.Red;
        [CategoryAttribute("曲线设置"), DisplayName("画笔颜色")]
        public Color ProSetPenColor
        {
            get { return m_LineColor; }
            set { m_LineColor = value; }
        }
        [CategoryAttribute("曲线设置"), DisplayName("是否显示曲线")]
        public bool ProIsDisp
        {
            get { return m_IsDisplay; }
            set
            {
                m_IsDisplay = value;
            }
        }
        [BrowsableAttribute(false)]
        public string ProMineCode
        {
            get { return m_strMineCode; }
            set { m_strMineCode = value; }
        }
        [BrowsableAttribute(false)]
        public string ProGroupCode
        {
            get { return m_strGroupCode; }
            set { m_strGroupCode = value; }
        }
        [CategoryAttribute("曲线设置"), DisplayName("传感器地址")]
        public string ProSensorAddress
        {
            get { return m_strSensorAdress; }
        }
        /// <summary>
        /// ReadOnly only stops editing in a property grid; code can still assign the type name
        /// through the setter.
        /// </summary>
        [ReadOnlyAttribute(true), CategoryAttribute("曲线设置"), DisplayName("传感器类型")]
        public string ProSensorType
        {
            get { return m_strSensorType; }
            set { m_strSensorType = value; }
        }

        protected int m_SensorTypeCode = 0;
        [CategoryAttribute("曲线设置"), DisplayName("传感器类型编码"), ReadOnlyAttribute(true)]
        public int SensorTypeCode
        {
            get { return m_SensorTypeCode; }
            set { m_SensorTypeCode = value; }
        }

        /// <summary>
        /// Static accessor to the shared definition table; a value set here affects every instance
        /// and is replaced again by the next constructor call.
        /// </summary>
        [BrowsableAttribute(false)]
        public static DataTable ProSensorDefineTable
        {
            get { return KJASensorSettingInfo.m_SensorDefineTable; }
            set { KJASensorSettingInfo.m_SensorDefineTable = value; }
        }

        /// <summary>
        /// Loads the mine and group definition table from the database on every construction and
        /// falls back to defaults when that load returns null or holds no row for the sensor.
        /// </summary>
        public KJASensorSettingInfo(string strSensorCode, string strGroupCode, string strMineCode)
        {
            m_strSensorCode = strSensorCode;
            m_IsDisplay = false;
            // Both codes are trimmed for storage, so neither may be null; the untrimmed values are
            // the ones passed to the database query below.
            m_strGroupCode = strGroupCode.Trim();
            m_strMineCode = strMineCode.Trim();
            m_SensorDefineTable = KJASensorSettingInfo.FunGetSensorDefineTable(strMineCode, strGroupCode);
            m_SensorTypeTable = KJACommonFunDefine.FunGetSensorTypeTable();
            if (m_SensorDefineTable != null)
            {
                // When the table loads but has no row for this sensor, FunDefaultSetting values
                // are used.
                FunSetSensorProByTable(m_SensorDefineTable, m_strSensorCode);
            }
            else
            {
                // A null table means FunGetSensorDefineTable caught an exception, for example a
                // failed connection or query.
                FunDefaultSetting();
            }
        }

        /// <summary>
        /// Resets address, type name and all limit values, with a range of 10 and an upper alarm of
        /// 1 and every other limit 0; it leaves m_SensorTypeCode, the sensor code and the drawing
        /// options as they were.
        /// </summary>
        public void FunDefaultSetting()
        {
            m_strSensorAdress = "";
            m_strSensorType = "";
            m_Donwddz = 0f;
            m_DownAlarm = 0f;
            m_DownAlarmNo = 0f;
            m_Downdfz = 0f;
            m_MaxMeasure = 10;
            m_SensorUnit = "获取数据单位";
            m_UpAlarm = 1f;
            m_UpAlarmNo = 0f;
            m_Upddz = 0f;
            m_Updfz = 0f;
        }

        /// <summary>
        /// Uses the first row whose SensorCode equals the given code, ignoring any later
        /// duplicates. Each limit goes through Convert on the cell text, so one empty or
        /// non-numeric cell throws and the catch ends the copy. Fields after that cell keep their
        /// previous values, which for a new object are zero or null.
        /// </summary>
        private void FunSetSensorProByTable(DataTable SensorDefineTable, string strSensorCode)
        {
            try
            {
                DataRow[] FindRows = SensorDefineTable.Select("SensorCode='" + strSensorCode + "'");
                if (FindRows.Length < 1)
                {
                    FunDefaultSetting();
                    return;
                }
                DataRow m_Row = FindRows[0];
                m_strSensorAdress = m_Row["Address"].ToString();


                m_strSensorType = m_Row["SensorTypeChName"].ToString();
                // TryParse sets the type code to 0 when the text is not an integer, for example
                // the empty text of a database null.
                int.TryParse(m_Row["SensorType"].ToString(), out m_SensorTypeCode);

                m_Donwddz = Convert.ToSingle(m_Row["Downddz"].ToString());
                m_DownAlarm = Convert.ToSingle(m_Row["DownAlarm"].ToString());
                m_DownAlarmNo = Convert.ToSingle(m_Row["DownAlarmNo"].ToString());
                m_Downdfz = Convert.ToSingle(m_Row["Downdfz"].ToString());
                m_MaxMeasure = Convert.ToInt32(m_Row["MaxMeasure"].ToString());
                m_SensorUnit = m_Row["SensorUnit"].ToString().Trim();
                m_UpAlarm = Convert.ToSingle(m_Row["UpAlarm"].ToString());
                m_UpAlarmNo = Convert.ToSingle(m_Row["UpAlarmNo"].ToString());
                m_Upddz = Convert.ToSingle(m_Row["Upddz"].ToString());
                m_Updfz = Convert.ToSingle(m_Row["Updfz"].ToString());
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills every field from a row, including the sensor code. Unlike FunSetSensorProByTable,
        /// it converts each number through helpers that return 0 on bad text. So an empty Upddz
        /// cell gives 0 while UpAlarm and the rest still load; only a missing column reaches the
        /// catch.
        /// </summary>
        public void FunSetSensorProByTableRow(DataRow pRow)
        {
            try
            {
                m_strSensorCode = pRow["SensorCode"].ToString();
                m_strSensorAdress = pRow["Address"].ToString();


                m_strSensorType = pRow["SensorTypeChName"].ToString();
                int.TryParse(pRow["SensorType"].ToString(), out m_SensorTypeCode);

                m_Donwddz = FunConvertStrToFloat(pRow["Downddz"].ToString());
                m_DownAlarm = FunConvertStrToFloat(pRow["DownAlarm"].ToString());
                m_DownAlarmNo = FunConvertStrToFloat(pRow["DownAlarmNo"].ToString());
                m_Downdfz = FunConvertStrToFloat(pRow["Downdfz"].ToString());
                m_MaxMeasure = FunConvertStrToInt32(pRow["MaxMeasure"].ToString());
                m_SensorUnit = pRow["SensorUnit"].ToString().Trim();
                m_UpAlarm = FunConvertStrToFloat(pRow["UpAlarm"].ToString());
                m_UpAlarmNo = FunConvertStrToFloat(pRow["UpAlarmNo"].ToString());
                m_Upddz = FunConvertStrToFloat(pRow["Upddz"].ToString());
                m_Updfz = FunConvertStrToFloat(pRow["Updfz"].ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns 0 instead of throwing when the text is empty, non-numeric or outside the Int32
        /// range; Convert reads the text with the current culture's number format.
        /// </summary>
        private int FunConvertStrToInt32(String strSource)
        {
            try
            {
                return Convert.ToInt32(strSource);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns 0 instead of throwing on empty or non-numeric text, with the same
        /// culture-dependent parsing as the integer helper.
        /// </summary>
        private float FunConvertStrToFloat(string strSource)
        {
            try
            {
                return Convert.ToSingle(strSource);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Joins the mine and group's sensor info table, aliased A, to the sensor type table,
        /// aliased B, on SensorType, so each row carries both the limits and the type's display
        /// name. Any exception, including a failed open or a missing table, returns null.
        /// </summary>
        public static DataTable FunGetSensorDefineTable(string strMineCode, string strGroupCode)
        {
            try
            {
                SqlConnection pDBConnection = new SqlConnection(MSRPKJAConnInfo.KJAConnString);
                SqlDataAdapter pDBAdapter;
                DataSet pDataSet = new DataSet();
                DataTable pSensorDefineTable;
                string strSQL;

                strSQL = "SELECT * FROM " + KJAZipClassName.GetFullTableName(EnumTableName.EnumSensorInfo, strMineCode, strGroupCode) + " AS A," + KJAZipClassName.GetFullTableName(EnumTableName.EnumSensorType) + " AS B  WHERE A.SensorType=B.SensorType";
                // The using block disposes the connection even if Fill throws; the explicit Close
                // runs only on success.
                using (pDBConnection)
                {
                    pDBConnection.Open();
                    pDBAdapter = new SqlDataAdapter(strSQL, pDBConnection);
                    pDBAdapter.Fill(pDataSet, "SensorDefine");
                    pSensorDefineTable = pDataSet.Tables["SensorDefine"];
                    pDBConnection.Close();
                }
                return pSensorDefineTable;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the integer SensorType of the first row whose SensorTypeChName matches, or 0
        /// when none matches or anything throws; the direct cast needs the column to hold Int32
        /// values, so a differently typed column also yields 0.
        /// </summary>
        private static int FunGetSensorIndexByString(DataTable pTypeTable, string strSensorTypeChName)
        {
            try
            {
                DataRow[] FindRows = pTypeTable.Select("SensorTypeChName='" + strSensorTypeChName + "'");
                int m_Type = 0;
                if (FindRows.Length > 0)
                {
                    DataRow m_Row = FindRows[0];
                    m_Type = (int)m_Row["SensorType"];
                }
                return m_Type;
            }
            catch
            {
                return 0;
            }
        }
    }
}
