namespace IXVOTEC.MSRP.KJASystemInfo
{
    /// <summary>
    /// 用户连接的数据库类型
    /// </summary>
    public enum KJSystemDBType
    {
        /// <summary>
        /// SQL Server
        /// </summary>
        SqlServer
    }
}
