using System.Configuration;

namespace IXVOTEC.MSRP.SystemConfig
{
    /// <summary>
    /// Settings of the main system database, which holds the working faces, read from the
    /// application's configuration file (connection string MSRPDBConnString).
    /// </summary>
    public class MSRPBaseConfig
    {
        private static readonly MSRPBaseConfig m_Instance = new MSRPBaseConfig();

        public static MSRPBaseConfig Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// 主系统数据库连接串
        /// </summary>
        public string MSRPDBConnString
        {
            get { return ConfigurationManager.ConnectionStrings["MSRPDBConnString"].ConnectionString; }
        }
    }
}
