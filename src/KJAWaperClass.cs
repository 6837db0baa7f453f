/*
 * Acts as a remotable event hub: server code calls the three publish methods, and each passes its
 * arguments to every subscriber of the matching event. Subscribers are called one at a time from a
 * copy of the invocation list. A subscriber whose call throws is removed from the event, so one
 * failing handler does not stop the others from being notified. Lifetime is unlimited, because
 * InitializeLifetimeService returns null.
 */
using System;
using System.Collections;
using System.Runtime.Remoting.Lifetime;
using IXVOTEC.MSRP.KJASystemInfo;

namespace IXVOTEC.MSRP.KJACommon
{

    public class KJAWaperClass : MarshalByRefObject
    {
        #region Define events to access client window

        /// <summary>
        /// Clients attach handlers to these events; as a MarshalByRefObject this object is reached
        /// by reference across application domains.
        /// </summary>
        public event BroadCastEventHandler On_KJASensorValueDataReceived;
        public event EVENT_ServerToClientSensorCannonStarted HANDLER_CannonStarted;
        public event EVENT_ServerToClientSensorCannonEnded HANDLER_CannonEnded;

        #endregion

        #region For KJADataPublishEvents

        public void FunReleaseKJAData(Hashtable RemotingTable)
        {
            // The event is read once, so a subscriber leaving on another thread cannot empty it
            // between the check and the read of its invocation list.
            BroadCastEventHandler pHandlers = On_KJASensorValueDataReceived;
            if (pHandlers != null)
            {
                BroadCastEventHandler MyDelegate = null;

                // The loop walks a copied array, so the catch below can remove a handler without
                // disturbing the iteration.
                Delegate[] TempActions = pHandlers.GetInvocationList();
                foreach (Delegate Action in TempActions)
                {
                    try
                    {
                        MyDelegate = (BroadCastEventHandler)Action;
                        MyDelegate(RemotingTable);
                    }
                    catch
                    {
                        // A handler that throws is unsubscribed, so later broadcasts skip it.
                        On_KJASensorValueDataReceived -= MyDelegate;
                    }
                }
            }
        }
        public void FunPublishServerCannonStartMessage(IKJSensorValueInfo pSensorValueInfo, DateTime pRecTime, double SensorDataValue, KJAUserCannonPlanning pCannonPlan)
        {
            try
            {
                if (HANDLER_CannonStarted != null)
                {
                    EVENT_ServerToClientSensorCannonStarted MyDelegate = null;

                    // Same copy-and-remove pattern as the broadcast; the outer try keeps any
                    // remaining error from reaching the caller.
                    Delegate[] TempActions = HANDLER_CannonStarted.GetInvocationList();
                    foreach (Delegate Action in TempActions)
                    {
                        try
                        {
                            MyDelegate = (EVENT_ServerToClientSensorCannonStarted)Action;
                            MyDelegate(pSensorValueInfo, pRecTime, SensorDataValue, pCannonPlan);
                        }
                        catch
                        {
                            // Removes only the handler that failed; the rest of the loop still
                            // runs.
                            HANDLER_CannonStarted -= MyDelegate;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        public void FunPublishCannonEndMessage(string strSensorCode, DateTime pRecTime)
        {
            try
            {
                if (HANDLER_CannonEnded != null)
                {
                    EVENT_ServerToClientSensorCannonEnded MyDelegate = null;

                    // Same pattern as above for the end message, with the sensor code and time as
                    // arguments.
                    Delegate[] TempActions = HANDLER_CannonEnded.GetInvocationList();
                    foreach (Delegate Action in TempActions)
                    {
                        try
                        {
                            MyDelegate = (EVENT_ServerToClientSensorCannonEnded)Action;
                            MyDelegate(strSensorCode, pRecTime);
                        }
                        catch
                        {
                            HANDLER_CannonEnded -= MyDelegate;
                        }
                    }
                }
            }
            catch
            {
            }

        }
        #endregion

        public override Object InitializeLifetimeService()
        {
            // A null lease means the remoting infrastructure never expires this object while the
            // host process runs.
            return null;
        }
    }
}
