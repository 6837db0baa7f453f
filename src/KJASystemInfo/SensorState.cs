namespace IXVOTEC.MSRP.KJASystemInfo
{
    /// <summary>
    /// 传感器状态
    /// </summary>
    public enum SensorState
    {
        /// <summary>
        /// 正常
        /// </summary>
        EnumZcdc,
        /// <summary>
        /// 错误数据
        /// </summary>
        EnumErrorData,
        /// <summary>
        /// 停止
        /// </summary>
        EnumBSTop
    }
}
