using System;
using System.Configuration;
using System.Runtime.Remoting.Lifetime;
using System.Data.SqlClient;
using System.Windows.Forms;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.KJACommon
{
    /// <summary>
    /// Keeps the connection info it is given; ports, protocol and object name come from the
    /// appSettings of the application's configuration file.
    /// </summary>
    [Serializable]
    public class KJARemotingInfo
    {
        #region 定义Properties
        private KJAToMSRPSdeDBConnectInfo m_SdeConnInfo;


        private int m_ServerPort;
        private int m_ClientPort;
        private string m_Protocol;
        private string m_ServiceCode;
        private string m_strRemotObjName = "";

        public string ProRemotingObjName
        {
            get { return m_strRemotObjName; }
        }
        public int ProRemotingServerPort
        {
            get { return m_ServerPort; }
        }
        public int ProRemotingClientPort
        {
            get { return m_ClientPort; }
        }
        public string ProRemotingProtocol
        {
            get { return m_Protocol; }
        }

        public KJAToMSRPSdeDBConnectInfo ProSdeConnInfo
        {
            get { return m_SdeConnInfo; }
        }
        #endregion

        #region Public Method

        public KJARemotingInfo(KJAToMSRPSdeDBConnectInfo pSdeConnInfo)
        {
            m_SdeConnInfo = pSdeConnInfo;
            FunKJADataRemotingInfo(pSdeConnInfo);
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Reads RemotingServerPort, RemotingClientPort, RemotingProtocol and RemotingObjName from
        /// appSettings; a port that is not a number is shown in a message box.
        /// </summary>
        private bool FunKJADataRemotingInfo(KJAToMSRPSdeDBConnectInfo pSdeConnInfo)
        {
            try
            {
                m_ServerPort = Convert.ToInt32(ConfigurationManager.AppSettings["RemotingServerPort"]);
                m_ClientPort = Convert.ToInt32(ConfigurationManager.AppSettings["RemotingClientPort"]);
                m_Protocol = ConfigurationManager.AppSettings["RemotingProtocol"];
                m_strRemotObjName = ConfigurationManager.AppSettings["RemotingObjName"];
                return true;
            }
            catch (Exception pError)
            {
                MessageBox.Show(pError.Message, pError.Source);
                return false;
            }
        }
        #endregion
    }
}
