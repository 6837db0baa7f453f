/*
 * Subscribes handlers to the event hub and publishes through it, expecting every handler to be
 * called in subscription order. A handler that throws is expected to be called once and skipped on
 * later publishes, without stopping the others. It also checks that the hub's lifetime service is
 * null, which in .NET Remoting means no lease expiry. Finally it checks that the remoting settings
 * carry the expected ports, protocol and object name and keep the connection info passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IXVOTEC.MSRP.KJACommon;
using IXVOTEC.MSRP.KJASystemInfo;
using Xunit;

namespace KJACommon.Tests
{
    /// <summary>
    /// Job 10: the event hub; job 14: the remoting settings it is published with.
    /// </summary>
    public class EventHubTests
    {
        [Fact]
        public void RealtimeDataReachesEverySubscriberAndAFailingOneIsDropped()
        {
            KJAWaperClass pHub = new KJAWaperClass();
            List<string> pReceived = new List<string>();
            int nFailingCalls = 0;
            // Three subscribers with the throwing one in the middle, so the test shows a failure
            // does not stop later subscribers.
            pHub.On_KJASensorValueDataReceived += pTable => pReceived.Add("first " + pTable["S1"]);
            pHub.On_KJASensorValueDataReceived += pTable => { nFailingCalls++; throw new InvalidOperationException(); };
            pHub.On_KJASensorValueDataReceived += pTable => pReceived.Add("third " + pTable["S1"]);

            pHub.FunReleaseKJAData(new Hashtable { { "S1", 0.5 } });
            pHub.FunReleaseKJAData(new Hashtable { { "S1", 0.7 } });

            // The failing handler counts one call across two publishes, which shows it was removed
            // after throwing; the others get both values in order.
            Assert.Equal(new[] { "first 0.5", "third 0.5", "first 0.7", "third 0.7" }, pReceived);
            Assert.Equal(1, nFailingCalls);
            Assert.Null(pHub.InitializeLifetimeService());
        }

        [Fact]
        public void BlastStartAndEndReachEverySubscriberAndAFailingOneIsDropped()
        {
            KJAWaperClass pHub = new KJAWaperClass();
            DateTime pTime = new DateTime(2026, 3, 1, 10, 0, 0);
            List<string> pReceived = new List<string>();
            int nFailingCalls = 0;
            // The failing start handler is subscribed first and the failing end handler last, so
            // removal is checked at both ends of the list.
            pHub.HANDLER_CannonStarted += (pInfo, pRecTime, dValue, pPlan) => { nFailingCalls++; throw new InvalidOperationException(); };
            pHub.HANDLER_CannonStarted += (pInfo, pRecTime, dValue, pPlan) => pReceived.Add("start " + dValue + " " + pRecTime.Hour);
            pHub.HANDLER_CannonEnded += (strCode, pRecTime) => pReceived.Add("end " + strCode);
            pHub.HANDLER_CannonEnded += (strCode, pRecTime) => { nFailingCalls++; throw new InvalidOperationException(); };

            // Null info and plan arguments are expected to be passed through without error.
            pHub.FunPublishServerCannonStartMessage(null, pTime, 1.5, null);
            pHub.FunPublishServerCannonStartMessage(null, pTime, 2.5, null);
            pHub.FunPublishCannonEndMessage("S1", pTime);
            pHub.FunPublishCannonEndMessage("S2", pTime);

            Assert.Equal(new[] { "start 1.5 10", "start 2.5 10", "end S1", "end S2" }, pReceived);
            // Two failing calls, one per event, across four publishes.
            Assert.Equal(2, nFailingCalls);
        }

        [Fact]
        public void RemotingSettingsComeFromTheConfigurationFile()
        {
            KJAToMSRPSdeDBConnectInfo pConnInfo = new KJAToMSRPSdeDBConnectInfo();
            KJARemotingInfo pInfo = new KJARemotingInfo(pConnInfo);

            // These values are expected from the test project's configuration file.
            Assert.Equal(8086, pInfo.ProRemotingServerPort);
            Assert.Equal(8087, pInfo.ProRemotingClientPort);
            Assert.Equal("tcp", pInfo.ProRemotingProtocol);
            Assert.Equal("KJAWaperClass", pInfo.ProRemotingObjName);
            // Same, not Equal: the connection info is held by reference.
            Assert.Same(pConnInfo, pInfo.ProSdeConnInfo);
        }
    }
}

