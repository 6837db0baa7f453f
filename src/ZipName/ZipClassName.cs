namespace IXVOTEC.MSRP.ZipName
{
    /// <summary>
    /// Full table names of the main system database, owned by dbo.
    /// </summary>
    public class ZipClassName
    {
        private const string m_strDBOwner = "dbo";

        /// <summary>
        /// 获取表的全名: 所有者.表名
        /// </summary>
        public static string GetLayerFullName(EnumLayerName pLayerName)
        {
            if (pLayerName == EnumLayerName.WKFaceInfo)
            {
                pLayerName = EnumLayerName.WKFaceDefine;
            }
            return m_strDBOwner + "." + pLayerName.ToString();
        }
    }
}
