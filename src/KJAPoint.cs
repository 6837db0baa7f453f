/*
 * Serializable holder for one sensor reading: a timestamp, a float value and an index. Each is
 * kept in a private field behind a read-write property that implements IKJAPoint.
 */
using System;
namespace IXVOTEC.MSRP.KJACommon
{
	/// <summary>
    /// 实时传感器数据点类	DateTime:数据时间	Float:数值
	/// </summary>
    [Serializable]
	public class KJAPoint:IKJAPoint
    {
		#region--成员信息编辑--
		    private DateTime m_strDateTime;
			private float m_SensorValue;
			private int m_PointIndex;
		#endregion

		#region--属性信息--
        /// <summary>
        /// 数据时间属性
        /// </summary>
        public DateTime ProDataTimeValue
		{
			get
			{
				return m_strDateTime;
			}
			set
			{
				m_strDateTime=value;
			}
		}
        /// <summary>
        /// 值属性
        /// </summary>
        public float ProSensorValue
		{
			get
			{
				return m_SensorValue;
			}
			set
			{
				m_SensorValue=value;
			}
		}
        /// <summary>
        /// 索引属性
        /// </summary>
        public int ProPointIndex
        {
			get
			{
				return m_PointIndex;
			}
			set
			{
				m_PointIndex=value;
			}
		}
		#endregion

		#region--构造函数--
        /// <summary>
        /// 构造函数
        /// </summary>
        public KJAPoint()
        { }
        /// <summary>
        /// 构造函数                        
        /// </summary>
        public KJAPoint(DateTime pDateTime, float pSensorValue)
        {
            // This constructor sets only the time and the value, so ProPointIndex stays 0 until it
            // is assigned. The parameterless constructor leaves the time at DateTime.MinValue and
            // the value at 0.
            m_SensorValue = pSensorValue;
            m_strDateTime = pDateTime;
        }
		#endregion
    }
}
