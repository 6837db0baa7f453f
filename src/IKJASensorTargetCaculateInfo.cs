using System;

namespace IXVOTEC.MSRP.KJACommon
{
    /// <summary>
    /// IKJASensorTargetCaculateInfo 定值定积分监测接口
    /// </summary>
    public interface IKJASensorTargetCaculateInfo
    {
        /// <summary>
        /// 所计算的传感器编号和当前时间的定积分计算的唯一标识
        /// </summary>
        string ProKey
        {
            // Meant to identify one sensor code and time pairing so separate calculations do not
            // collide.
            get;
            set;
        }
        /// <summary>
        /// 传感器编号
        /// </summary>
        string ProSensorCode
        {
            set;
            get;
        }
        /// <summary>
        /// 矿井编号
        /// </summary>
        string ProMineCode
        {
            set;
            get;
        }
        /// <summary>
        /// 工作面编号
        /// </summary>
        string ProGroupCode
        {
            set;
            get;
        }
        /// <summary>
        /// 返回计算的AVA值
        /// </summary>
        double ProAVAValue
        {
            // Read-only; it reflects the data added so far through FunAddData.
            get;
        }
        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="DataValue">数据值</param>
        /// <param name="RecTime">数据时间</param>
        void FunAddData(double DataValue, DateTime RecTime);
    }
}
