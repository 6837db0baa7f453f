using System;
using System.Runtime.Remoting.Lifetime;
using System.Data.SqlClient;
using System.Windows.Forms;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.KJACommon
{
    /// <summary>
    /// Keeps the connection info it is given; ports, protocol and object name are never set here,
    /// so they keep their default values.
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
        /// The body only returns true, so the message box path is never reached.
        /// </summary>
        private bool FunKJADataRemotingInfo(KJAToMSRPSdeDBConnectInfo pSdeConnInfo)
        {
            try
            {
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
