namespace IXVOTEC.MSRP.ZipName
{
    /// <summary>
    /// Working face tables of the main system database.
    /// </summary>
    public enum EnumLayerName
    {
        /// <summary>
        /// 工作面定义表，同 WKFaceDefine
        /// </summary>
        WKFaceInfo,
        /// <summary>
        /// 工作面传感器表
        /// </summary>
        WKFace,
        /// <summary>
        /// 工作面定义表
        /// </summary>
        WKFaceDefine
    }
}
