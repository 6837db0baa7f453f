/*
 * Turns EnumTableName values into owner-qualified table names, appending mine and group codes for
 * a group's own tables, and converts reading text to float. It also builds the code-to-unit list
 * that Program passes to KJSensorValueInfo.GetAllSensorValueInfoInKJA, taken from the definition
 * table KJASensorSettingInfo returns. The owner prefix is read from MSRPKJAConnInfo.DBOwner on
 * every call.
 */
using System.Collections.Generic;
using System.Data;
using IXVOTEC.MSRP.KJACommon;

namespace IXVOTEC.MSRP.KJASystemInfo
{
    /// <summary>
    /// Full table names of the KJA database, and the helpers that read sensor values and units.
    /// </summary>
    public class KJAZipClassName
    {
        #region 表名
        /// <summary>
        /// 获取表的全名: 所有者.表名
        /// </summary>
        public static string GetFullTableName(EnumTableName pTableName)
        {
            // With DBOwner set to dbo, SensorType gives dbo.SensorType; a missing DBOwner key
            // gives a null owner, which concatenates as empty and yields .SensorType.
            return MSRPKJAConnInfo.DBOwner + "." + FunGetTableName(pTableName);
        }

        /// <summary>
        /// 获取矿井工作组自己的表的全名: 所有者.表名_矿井编号_工作组编号
        /// </summary>
        public static string GetFullTableName(EnumTableName pTableName, string strMineCode, string strGroupCode)
        {
            // The codes are appended unchecked: with owner dbo, KJAREALDATA with mine M1 and group
            // G2 gives dbo.KJAREALDATA_M1_G2.
            return GetFullTableName(pTableName) + "_" + strMineCode + "_" + strGroupCode;
        }

        /// <summary>
        /// Two names stand for one table each: the sensor definition table and the sensor type
        /// table.
        /// </summary>
        private static string FunGetTableName(EnumTableName pTableName)
        {
            switch (pTableName)
            {
                // Enum names that differ from the stored table name are mapped here; every other
                // value, such as KJAREALDATA or CannonPlanning, is used as written.
                case EnumTableName.EnumSensorInfo:
                    return EnumTableName.SensorPhysicalCoding.ToString();
                case EnumTableName.EnumSensorType:
                    return EnumTableName.SensorType.ToString();
                case EnumTableName.Enum_KJAMineGroup_CannonFlagParameterManageCfg:
                    return "KJAMineGroup_CannonFlagParameterManageCfg";
                case EnumTableName.Enum_KJAMineGroup_ManageCfg_Property:
                    return "KJAMineGroup_ManageCfg_Property";
                case EnumTableName.EnumSensorAVaValue:
                    return "SensorAVaValue";
                default:
                    return pTableName.ToString();
            }
        }

        /// <summary>
        /// 获取表中保存该字段的列名；实时数据表的列名与字段名相同
        /// </summary>
        public static string GetKJSysFixFieldNameByFieldName(string strFieldName, string strTableName)
        {
            return strFieldName;
        }
        #endregion

        #region 数值转换
        /// <summary>
        /// 将读数转化为数值；不是数值的文本为0
        /// </summary>
        public static float FunChangeStrToSingle(string strValue, string strUnit)
        {
            float pValue = 0;
            // float.TryParse uses the current culture, so whether "12,5" parses depends on it.
            // Null, empty or non-numeric text gives 0, which cannot be told apart from a real
            // reading of 0.
            if (!IsNumeric(strValue, ref pValue))
            {
                return 0;
            }
            return pValue;
        }

        /// <summary>
        /// 判断文本是否为数值，是则返回该值
        /// </summary>
        public static bool IsNumeric(string strValue, ref float pValue)
        {
            float pResult;
            if (!float.TryParse(strValue, out pResult))
            {
                return false;
            }
            pValue = pResult;
            return true;
        }
        #endregion

        #region 传感器定义
        /// <summary>
        /// 获取矿井工作组的传感器定义表，连同传感器类型
        /// </summary>
        public static DataTable FunGetSensorIndexTab(string strMineCode, string strGroupCode)
        {
            return KJASensorSettingInfo.FunGetSensorDefineTable(strMineCode, strGroupCode);
        }

        /// <summary>
        /// 获取矿井工作组的传感器编号与单位列表
        /// </summary>
        public static SortedList<string, string> FunGetSensorUnitList(string strMineCode, string strGroupCode)
        {
            SortedList<string, string> pUnitList = new SortedList<string, string>();
            DataTable pSensorTable = FunGetSensorIndexTab(strMineCode, strGroupCode);
            // Without a definition table the result is an empty list, not null.
            if (pSensorTable == null)
            {
                return pUnitList;
            }
            foreach (DataRow pRow in pSensorTable.Rows)
            {
                // Assigning through the indexer means a repeated code keeps the unit of its last
                // row. A DBNull unit becomes an empty string, and the list stays sorted by code.
                pUnitList[pRow["SensorCode"].ToString()] = pRow["SensorUnit"].ToString().Trim();
            }
            return pUnitList;
        }
        #endregion
    }
}
