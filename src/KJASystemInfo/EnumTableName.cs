namespace IXVOTEC.MSRP.KJASystemInfo
{
    /// <summary>
    /// Tables of the KJA database; KJAZipClassName gives their full names.
    /// </summary>
    public enum EnumTableName
    {
        /// <summary>
        /// 矿井工作组传感器定义表
        /// </summary>
        SensorPhysicalCoding,
        /// <summary>
        /// 传感器类型表
        /// </summary>
        SensorType,
        /// <summary>
        /// 图片资源表
        /// </summary>
        PicResource,
        /// <summary>
        /// 矿井工作组放炮标志参数表
        /// </summary>
        Enum_KJAMineGroup_CannonFlagParameterManageCfg,
        /// <summary>
        /// 矿井工作组传感器定义表，同 SensorPhysicalCoding
        /// </summary>
        EnumSensorInfo,
        /// <summary>
        /// 传感器类型表，同 SensorType
        /// </summary>
        EnumSensorType,
        /// <summary>
        /// 传感器均值表
        /// </summary>
        EnumSensorAVaValue,
        /// <summary>
        /// 矿井工作组管理参数表
        /// </summary>
        Enum_KJAMineGroup_ManageCfg_Property,
        /// <summary>
        /// 矿井工作组实时数据表
        /// </summary>
        KJAREALDATA,
        /// <summary>
        /// 放炮计划表
        /// </summary>
        CannonPlanning
    }
}
