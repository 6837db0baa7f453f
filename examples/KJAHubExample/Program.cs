using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using IXVOTEC.MSRP.KJACommon;
using IXVOTEC.MSRP.KJASystemInfo;

namespace KJAHubExample
{
    /// <summary>
    /// Does the host's part: publishes the event hub over remoting, subscribes a printer to its
    /// realtime event, and releases the realtime table of one mine and group through it.
    ///     KJAHubExample.exe MINECODE GROUPCODE
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: KJAHubExample.exe MINECODE GROUPCODE");
                return 2;
            }
            KJARemotingInfo pRemotingInfo = new KJARemotingInfo(new KJAToMSRPSdeDBConnectInfo());
            // Listens only on the loopback address, on the port KJARemotingInfo names; the URL
            // printed below uses the same port and name.
            TcpChannel pChannel = new TcpChannel(new Hashtable { { "port", pRemotingInfo.ProRemotingServerPort }, { "bindTo", "127.0.0.1" } }, null, null);
            // Passing false registers the channel without requiring security.
            ChannelServices.RegisterChannel(pChannel, false);
            KJAWaperClass pHub = new KJAWaperClass();
            RemotingServices.Marshal(pHub, pRemotingInfo.ProRemotingObjName);
            Console.WriteLine("hub published at " + pRemotingInfo.ProRemotingProtocol + "://127.0.0.1:" + pRemotingInfo.ProRemotingServerPort + "/" + pRemotingInfo.ProRemotingObjName);

            // Attached before FunReleaseKJAData, so an event raised during the release reaches the
            // printer.
            pHub.On_KJASensorValueDataReceived += FunPrintRealData;

            KJASystemParameterSetting pSetting = new KJASystemParameterSetting();
            pSetting.ProTargetSaveInterv = 60;
            pSetting.ProTargetReNewInterv = 3600;
            // The unit list comes from the group's sensor definition table and is handed in
            // alongside the setting; a null result means the realtime table could not be read.
            Hashtable pValues = KJSensorValueInfo.GetAllSensorValueInfoInKJA(args[0], args[1], pSetting, KJAZipClassName.FunGetSensorUnitList(args[0], args[1]));
            if (pValues == null)
            {
                Console.Error.WriteLine("the realtime table of mine " + args[0] + ", group " + args[1] + " could not be read");
                return 1;
            }
            pHub.FunReleaseKJAData(pValues);

            RemotingServices.Disconnect(pHub);
            ChannelServices.UnregisterChannel(pChannel);
            return 0;
        }

        private static void FunPrintRealData(Hashtable RemotingTable)
        {
            // The foreach below casts each key to string and each value to KJSensorValueInfo, so
            // an entry of any other type throws InvalidCastException.
            ArrayList pCodes = new ArrayList(RemotingTable.Keys);
            pCodes.Sort();
            Console.WriteLine(pCodes.Count + " sensors delivered by the hub:");
            foreach (string strCode in pCodes)
            {
                KJSensorValueInfo pValue = (KJSensorValueInfo)RemotingTable[strCode];
                // Code is left-aligned in 6 characters, the value right-aligned in 8 with two
                // decimals, and the unit left-aligned in 4; 3.456 prints as "    3.46".
                Console.WriteLine(string.Format("{0,-6} {1,8:0.00} {2,-4} {3}", strCode, pValue.RealDataValue, pValue.ProSensorUnit, pValue.RecTimeValue));
            }
        }
    }
}
