namespace IXVOTEC.MSRP.KJACommon
{
    #region 传感器类型枚举 EnuSensorType
    /// <summary>
    /// 传感器类型枚举
    /// </summary>
    public enum EnuSensorType
    {
        /// <summary>
        /// 0位移 
        /// </summary>
        PosSensor,
        /// <summary>
        /// 1瓦斯 
        /// </summary>
        CH4Sensor,
        /// <summary>
        /// 2风速 
        /// </summary>
        WindSensor,
        /// <summary>
        /// 3温度
        /// </summary>
        TempSensor,
        /// <summary>
        /// 4水位
        /// </summary>
        WaterPosSensor,
        /// <summary>
        /// 5负压
        /// </summary>
        UnPressSensor,
        /// <summary>
        /// 6一氧化碳
        /// </summary>
        COSensor,
        /// <summary>
        /// 7二氧化碳
        /// </summary>
        CO2Sensor,
        /// <summary>
        /// 8氧气浓度
        /// </summary>
        O2Sensor,
        /// <summary>
        /// 101主风机开关 
        /// </summary>
        MainFanFlagSensor = 101,
        /// <summary>
        /// 102局部风机开关 
        /// </summary>
        PartFanFlagSensor = 102,
        /// <summary>
        /// 103风门开关量 
        /// </summary>
        WindDoorFlagSensor = 103,
        /// <summary>
        /// 104 排水泵开关量 
        /// </summary>
        PumpSensor = 104,
        /// <summary>
        /// 105 馈电状态开关量传感器 
        /// </summary>
        ElectriSupportSensor = 105,
        /// <summary>
        /// 106 风筒上开关量传感器 
        /// </summary>
        WindCanisterSensor = 106,
        /// <summary>
        /// 107 皮带开关量传感器 
        /// </summary>
        StrapSensor = 107,
        /// <summary>
        /// 108 主副扇自动切换开关量传感器 
        /// </summary>
        SwitchSensor = 108,
        /// <summary>
        /// 201通用开关量传感器 
        /// </summary>
        FlagSensor = 201,
        /// <summary>
        /// 999任意类型
        /// </summary>
        AnyType = 999
    }
    #endregion
}
