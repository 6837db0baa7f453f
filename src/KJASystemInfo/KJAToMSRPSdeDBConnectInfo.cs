using System;

namespace IXVOTEC.MSRP.KJASystemInfo
{
    /// <summary>
    /// Connection info handed to KJARemotingInfo, which keeps it; nothing reads its members.
    /// </summary>
    [Serializable]
    public class KJAToMSRPSdeDBConnectInfo
    {
    }
}
