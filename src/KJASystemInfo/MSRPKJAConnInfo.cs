using System.Configuration;

namespace IXVOTEC.MSRP.KJASystemInfo
{
    /// <summary>
    /// Connection to the KJA database, read from the application's configuration file: the
    /// connection string KJAConnString and the appSettings key DBOwner, the owner prefix of its
    /// tables.
    /// </summary>
    public class MSRPKJAConnInfo
    {
        #region 属性定义
        /// <summary>
        /// KJA数据库连接串
        /// </summary>
        public static string KJAConnString
        {
            get { return ConfigurationManager.ConnectionStrings["KJAConnString"].ConnectionString; }
        }
        /// <summary>
        /// KJA数据库表的所有者
        /// </summary>
        public static string DBOwner
        {
            get { return ConfigurationManager.AppSettings["DBOwner"]; }
        }
        #endregion
    }
}
