/*
 * Declares the delegate types used to broadcast live sensor data as a hashtable, to run target
 * integration over a sorted list, and to announce the start and end of an alarm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace IXVOTEC.MSRP.KJACommon
{
	#region--广播事件代理--
    /// <summary>
    /// 实时传感器数据广播的事件代理
    /// </summary>
    public delegate void BroadCastEventHandler(System.Collections.Hashtable RemotingTable);
	#endregion

	#region--目标值定积分计算代理--
    /// <summary>
    ///目标值定积分计算代理
    /// </summary>
    public delegate void KJAEVENTTargetCaculate(System.Collections.SortedList DataCol);
	#endregion

	#region--报警事件代理--
    /// <summary>
    /// The alarm-start handler receives the sensor, the reading time, the value and the plan. The
    /// alarm-end handler receives only the sensor code and the time.
    /// </summary>
    public delegate void EVENT_ServerToClientSensorCannonStarted(IKJSensorValueInfo pSensorValueInfo, DateTime pRecTime, double SensorDataValue, KJAUserCannonPlanning pCannonPlan);
    public delegate void EVENT_ServerToClientSensorCannonEnded(string strSensorCode, DateTime pRecTime);
	#endregion
}
