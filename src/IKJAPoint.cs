using System;

namespace IXVOTEC.MSRP.KJACommon
{
	/// <summary>
	/// IKJAPoint 接口 表示 传感器监测数据 的点
	/// </summary>
	public interface IKJAPoint
	{
		/// <summary>
		/// Implementations expose time, value and index as independently settable; nothing ties
		/// them together.
		/// </summary>
		DateTime ProDataTimeValue
		{set;get;}
		float ProSensorValue
		{ set;get;}
		int ProPointIndex
		{ set;get;}
	}
}
